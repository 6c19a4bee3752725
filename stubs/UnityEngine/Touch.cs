// Stand-in for Unity's Touch (UnityEngine): one finger on the screen (the stand-in never reports any).
namespace UnityEngine
{
    /// <summary>A finger touch, in pixels with the origin at the bottom left.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }
}
