// Stand-in for Unity's GameObject (UnityEngine): a named holder of components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A named object holding components. Every live GameObject is known to FrameLoop.</summary>
    public class GameObject : Object
    {
        readonly List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            FrameLoop.Register(this);
        }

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
