// Stand-in for Unity's Input (UnityEngine): mouse and keys as the player or tests feed them through FrameLoop.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Input fed from outside: SetMouse gives the pointer (pixels, origin bottom left) and button,
    /// PressKey a key down for the next frame. There are never any touches.
    /// </summary>
    public static class Input
    {
        static Vector2 _mousePosition;
        static bool _buttonFed;
        static bool _buttonNow;
        static bool _buttonBefore;
        static readonly HashSet<KeyCode> _keysPending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        /// <summary>Sets the pointer position in pixels (origin bottom left) and whether button 0 is held.</summary>
        public static void SetMouse(Vector2 pixelPosition, bool buttonDown)
        {
            _mousePosition = pixelPosition;
            _buttonFed = buttonDown;
        }

        /// <summary>The key is down during the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            _keysPending.Add(key);
        }

        public static Vector3 mousePosition { get { return new Vector3(_mousePosition.x, _mousePosition.y, 0f); } }

        /// <summary>True in the frame where a key or mouse button went down.</summary>
        public static bool anyKeyDown
        {
            get { return _keysDown.Count > 0 || (_buttonNow && !_buttonBefore); }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            if (key == KeyCode.Mouse0) return GetMouseButtonDown(0);
            return _keysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && _buttonNow;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && _buttonNow && !_buttonBefore;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !_buttonNow && _buttonBefore;
        }

        /// <summary>Start of a frame: the fed state becomes this frame's state.</summary>
        internal static void BeginFrame()
        {
            _buttonBefore = _buttonNow;
            _buttonNow = _buttonFed;
            _keysDown.Clear();
            _keysDown.UnionWith(_keysPending);
            _keysPending.Clear();
        }

        /// <summary>End of a frame: keys down this frame are released.</summary>
        internal static void EndFrame()
        {
            _keysDown.Clear();
        }

        internal static void Reset()
        {
            _mousePosition = Vector2.zero;
            _buttonFed = false;
            _buttonNow = false;
            _buttonBefore = false;
            _keysPending.Clear();
            _keysDown.Clear();
        }
    }
}
