// Stand-in for Unity's Object (UnityEngine): base of engine objects; a destroyed one compares equal to null.
using System;

namespace UnityEngine
{
    /// <summary>Base of GameObject and components. Destroy marks it; == null is then true, as in Unity.</summary>
    public class Object
    {
        internal bool _isDestroyed;

        public string name { get; set; }

        /// <summary>Destroys a GameObject (with its components) or a single component at once.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                go.DestroyNow();
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                component.DestroyNow();
                return;
            }
            obj._isDestroyed = true;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o._isDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name ?? GetType().Name;
        }
    }
}
