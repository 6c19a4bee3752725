// Stand-in for Unity's MonoBehaviour (UnityEngine): base of scripts; FrameLoop calls their messages by name.
namespace UnityEngine
{
    /// <summary>
    /// Base of game scripts. Awake, Start, Update, LateUpdate and OnApplicationQuit are found by name
    /// (private or public, in the class or a base) and called by FrameLoop, as Unity's player does.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
    }
}
