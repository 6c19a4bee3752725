// Stand-in for Unity's RuntimePlatform (UnityEngine): the platform the player runs on.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }
}
