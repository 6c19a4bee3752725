// Stand-in for Unity's Time (UnityEngine): frame time driven by FrameLoop (1/60 s a frame).
namespace UnityEngine
{
    /// <summary>Time as FrameLoop advances it: every frame lasts 1/60 s.</summary>
    public static class Time
    {
        internal static int _frameCount;
        internal static float _deltaTime;

        /// <summary>Seconds of the current frame (1/60 during frames, 0 before the first one).</summary>
        public static float deltaTime { get { return _deltaTime; } }

        /// <summary>Seconds since the start: frames run / 60.</summary>
        public static float time { get { return _frameCount / 60f; } }

        public static float fixedTime { get { return _frameCount / 60f; } }

        public static float realtimeSinceStartup { get { return _frameCount / 60f; } }

        internal static void Reset()
        {
            _frameCount = 0;
            _deltaTime = 0f;
        }
    }
}
