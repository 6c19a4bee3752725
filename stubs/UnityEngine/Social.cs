// Stand-in for Unity's Social (UnityEngine): sign-in, scores and achievements kept in memory, UIs printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// The social platform: the local user signs in at once; reported scores (the highest per
    /// leaderboard) and achievement progress are kept in memory until FrameLoop.Reset; the UIs
    /// print them.
    /// </summary>
    public static class Social
    {
        static LocalUser _localUser = new LocalUser();
        static readonly Dictionary<string, long> _scores = new Dictionary<string, long>();
        static readonly Dictionary<string, Achievement> _achievements = new Dictionary<string, Achievement>();

        public static ILocalUser localUser { get { return _localUser; } }

        /// <summary>Calls back with the achievements reported so far.</summary>
        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] result = new IAchievement[_achievements.Count];
            int i = 0;
            foreach (Achievement a in _achievements.Values) result[i++] = a;
            if (callback != null) callback(result);
        }

        /// <summary>Keeps the highest score per leaderboard; fails when not signed in or without an id.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool success = _localUser.authenticated && !string.IsNullOrEmpty(board);
            if (success)
            {
                long best;
                if (!_scores.TryGetValue(board, out best) || score > best) _scores[board] = score;
            }
            if (callback != null) callback(success);
        }

        /// <summary>Keeps the highest progress (0 to 100) per achievement; fails when not signed in or without an id.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool success = _localUser.authenticated && !string.IsNullOrEmpty(achievementID);
            if (success)
            {
                Achievement a;
                if (!_achievements.TryGetValue(achievementID, out a))
                {
                    _achievements[achievementID] = new Achievement(achievementID, progress);
                }
                else if (progress > a.percentCompleted)
                {
                    a.percentCompleted = progress;
                }
            }
            if (callback != null) callback(success);
        }

        /// <summary>Prints `leaderboard: <id> <best score>` per leaderboard, or `leaderboard: none`.</summary>
        public static void ShowLeaderboardUI()
        {
            if (_scores.Count == 0) Console.Out.WriteLine("leaderboard: none");
            foreach (KeyValuePair<string, long> item in _scores)
            {
                Console.Out.WriteLine("leaderboard: " + item.Key + " " + item.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>Prints `achievement: <id> <percent>%` (and `completed`) per achievement, or `achievement: none`.</summary>
        public static void ShowAchievementsUI()
        {
            if (_achievements.Count == 0) Console.Out.WriteLine("achievement: none");
            foreach (Achievement a in _achievements.Values)
            {
                Console.Out.WriteLine("achievement: " + a.id + " " + a.percentCompleted.ToString(CultureInfo.InvariantCulture) + "%" + (a.completed ? " completed" : ""));
            }
        }

        /// <summary>Signed out, no scores, no achievements.</summary>
        internal static void Reset()
        {
            _localUser = new LocalUser();
            _scores.Clear();
            _achievements.Clear();
        }
    }
}
