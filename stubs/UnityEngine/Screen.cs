// Stand-in for Unity's Screen (UnityEngine): the window size in pixels and the orientation.
namespace UnityEngine
{
    /// <summary>Screen size in pixels, 640x960 (portrait) unless SetResolution changes it.</summary>
    public static class Screen
    {
        public const int DefaultWidth = 640;
        public const int DefaultHeight = 960;

        static int _width = DefaultWidth;
        static int _height = DefaultHeight;

        public static int width { get { return _width; } }
        public static int height { get { return _height; } }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

        /// <summary>Changes the size in pixels; Futile sees it on its next Update.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _width = width;
            _height = height;
        }

        internal static void Reset()
        {
            _width = DefaultWidth;
            _height = DefaultHeight;
            orientation = ScreenOrientation.Portrait;
        }
    }
}
