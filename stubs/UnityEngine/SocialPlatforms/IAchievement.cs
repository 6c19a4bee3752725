// Stand-in for Unity's IAchievement (UnityEngine.SocialPlatforms): an achievement and the player's progress on it.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>An achievement's id and progress (0 to 100).</summary>
    public interface IAchievement
    {
        string id { get; set; }

        double percentCompleted { get; set; }

        bool completed { get; }

        DateTime lastReportedDate { get; }
    }
}
