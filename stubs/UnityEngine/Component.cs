// Stand-in for Unity's Component (UnityEngine): something attached to a GameObject.
using System;

namespace UnityEngine
{
    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }

        public T GetComponent<T>() where T : class
        {
            return _gameObject == null ? null : _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject == null ? null : _gameObject.GetComponent(type);
        }

        internal void DestroyNow()
        {
            if (_isDestroyed) return;
            _isDestroyed = true;
            if (!ReferenceEquals(_gameObject, null)) _gameObject.RemoveComponent(this);
            FrameLoop.Unregister(this);
        }
    }
}
