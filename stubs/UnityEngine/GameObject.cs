// Stand-in for Unity's GameObject (UnityEngine): a named holder of components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A named object holding components. Every live GameObject is known to FrameLoop.</summary>
    public class GameObject : Object
    {
        readonly List<Component> _components = new List<Component>();

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            FrameLoop.Register(this);
        }

        public GameObject gameObject { get { return this; } }

        /// <summary>Adds a new component of that type; a MonoBehaviour gets Awake at once and Start on the next frame.</summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (_isDestroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            Component component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            component.name = name;
            _components.Add(component);
            FrameLoop.Register(component);
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in _components)
            {
                T t = c as T;
                if (t != null && !c._isDestroyed) return t;
            }
            return null;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._isDestroyed) return c;
            }
            return null;
        }

        internal IList<Component> components { get { return _components; } }

        internal void RemoveComponent(Component component)
        {
            _components.Remove(component);
        }

        internal void DestroyNow()
        {
            if (_isDestroyed) return;
            foreach (Component c in _components.ToArray()) c.DestroyNow();
            _isDestroyed = true;
            FrameLoop.Unregister(this);
        }
    }
}
