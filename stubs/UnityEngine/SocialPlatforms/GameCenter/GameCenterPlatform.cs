// Stand-in for Unity's UnityEngine.SocialPlatforms.GameCenter namespace: only imported by the game, so empty.
namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>Placeholder so that `using UnityEngine.SocialPlatforms.GameCenter;` compiles.</summary>
    internal static class GameCenterPlatform
    {
    }
}
