// Stand-in for Google Play Games' PlayGamesPlatform (GooglePlayGames): activation makes no connection.
namespace GooglePlayGames
{
    /// <summary>The Google Play Games platform; Social keeps working on its own stand-in.</summary>
    public class PlayGamesPlatform
    {
        PlayGamesPlatform()
        {
        }

        /// <summary>Would make Play Games the social platform: here nothing changes (no network).</summary>
        public static void Activate()
        {
        }
    }
}
