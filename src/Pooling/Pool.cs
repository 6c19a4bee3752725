using System;
using System.Collections.Generic;

namespace Pooling
{
    /// <summary>
    /// How many items a pool may make. Items are always made on demand, by the first Acquire
    /// calls, never when the pool is built.
    /// </summary>
    public enum LoadingMode
    {
        /// <summary>A new item whenever none is free.</summary>
        GROWING,
        /// <summary>Never more than the pool's size.</summary>
        FIXED
    }

    /// <summary>
    /// What Acquire does when a FIXED pool has made all its items and none is free.
    /// </summary>
    public enum AccessMode
    {
        /// <summary>Acquire returns null.</summary>
        FREE_ONLY,
        /// <summary>The item acquired longest ago is taken back and handed out again.</summary>
        RECYCLE_OLDEST
    }

    /// <summary>
    /// Reuses items: Acquire hands out a released item, else a new one from the factory (which gets
    /// the pool, so an item can release itself); Release gives an item back.
    /// </summary>
    public class Pool<T> where T : class
    {
        protected int _size;
        protected Func<Pool<T>, T> _factory;
        protected LoadingMode _loadingMode;
        protected AccessMode _accessMode;
        protected int _madeCount;
        /// <summary>Released items, first released first handed out.</summary>
        protected Queue<T> _free = new Queue<T>();
        /// <summary>Items handed out, oldest first.</summary>
        protected List<T> _inUse = new List<T>();

        public Pool(int size, Func<Pool<T>, T> factory) : this(size, factory, LoadingMode.GROWING, AccessMode.FREE_ONLY)
        {
        }

        public Pool(int size, Func<Pool<T>, T> factory, LoadingMode loadingMode, AccessMode accessMode)
        {
            _size = size;
            _factory = factory;
            _loadingMode = loadingMode;
            _accessMode = accessMode;
        }

        public T Acquire()
        {
            T item;
            if (_free.Count > 0)
            {
                item = _free.Dequeue();
            }
            else if (_loadingMode != LoadingMode.FIXED || _madeCount < _size)
            {
                item = _factory(this);
                _madeCount++;
            }
            else if (_accessMode == AccessMode.RECYCLE_OLDEST && _inUse.Count > 0)
            {
                item = _inUse[0];
                _inUse.RemoveAt(0);
            }
            else
            {
                return null;
            }
            _inUse.Add(item);
            return item;
        }

        /// <summary>
        /// Makes the item free again. An item that is not handed out by this pool (never acquired,
        /// or already released) is ignored.
        /// </summary>
        public void Release(T item)
        {
            int index = _inUse.IndexOf(item);
            if (index < 0)
            {
                return;
            }
            _inUse.RemoveAt(index);
            _free.Enqueue(item);
        }
    }
}
