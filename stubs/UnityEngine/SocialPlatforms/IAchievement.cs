// Stand-in for Unity's IAchievement (UnityEngine.SocialPlatforms): an achievement and the player's progress on it.
namespace UnityEngine.SocialPlatforms
{
    /// <summary>An achievement's id and progress (0 to 100).</summary>
    public interface IAchievement
    {
    }
}
