// Stand-in for Unity's Component (UnityEngine): something attached to a GameObject.
namespace UnityEngine
{
    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject _gameObject;

        internal void DestroyNow()
        {
            if (_isDestroyed) return;
            _isDestroyed = true;
            if (!ReferenceEquals(_gameObject, null)) _gameObject.RemoveComponent(this);
            FrameLoop.Unregister(this);
        }
    }
}
