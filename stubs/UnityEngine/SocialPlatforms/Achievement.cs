// Stand-in for an achievement of Unity's social platform (UnityEngine.SocialPlatforms): kept in memory.
namespace UnityEngine.SocialPlatforms
{
    /// <summary>An achievement as the Social stand-in keeps it.</summary>
    internal class Achievement : IAchievement
    {
        public Achievement(string id, double percentCompleted)
        {
            this.id = id;
            this.percentCompleted = percentCompleted;
        }

        public string id { get; set; }

        public double percentCompleted { get; set; }

        public bool completed { get { return percentCompleted >= 100.0; } }
    }
}
