// Stand-in for Unity's ScreenOrientation (UnityEngine): how the device is held.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3
    }
}
