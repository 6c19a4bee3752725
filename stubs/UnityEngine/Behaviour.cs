// Stand-in for Unity's Behaviour (UnityEngine): a component that can be enabled or disabled.
namespace UnityEngine
{
    /// <summary>A component with an enabled switch; disabled ones get no Update or LateUpdate.</summary>
    public class Behaviour : Component
    {
        public bool enabled = true;
    }
}
