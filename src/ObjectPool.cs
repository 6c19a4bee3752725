using System;
using System.Collections.Generic;

/// <summary>
/// Keeps up to maxSize objects that their owners gave back, for New to hand out again.
/// </summary>
public class ObjectPool<T> where T : class
{
    protected int _maxSize;
    protected Func<T> _factory;
    protected Stack<T> _available = new Stack<T>();

    /// <summary>
    /// With a null factory, New returns null when nothing is stored and the caller builds the object.
    /// </summary>
    public ObjectPool(int maxSize, Func<T> factory)
    {
        _maxSize = maxSize;
        _factory = factory;
    }

    /// <summary>
    /// A stored object (the caller resets it), else one from the factory, else null.
    /// </summary>
    public T New()
    {
        if (_available.Count > 0)
        {
            return _available.Pop();
        }
        return _factory != null ? _factory() : null;
    }

    /// <summary>
    /// Stores the object for a later New. Ignored when the pool is full or already holds it.
    /// </summary>
    public void StoreAvailable(T item)
    {
        if (item == null || _available.Count >= _maxSize || _available.Contains(item))
        {
            return;
        }
        _available.Push(item);
    }
}
