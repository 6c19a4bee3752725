// Stand-in for Unity's Application (UnityEngine): version, platform, data folder, URLs and quitting.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>The running application: OpenURL prints, Quit ends the frame loop.</summary>
    public static class Application
    {
        /// <summary>The game's version string, shown by the credits page.</summary>
        public static string version { get { return "1.0"; } }

        /// <summary>Android, as on the device the game targets.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>
        /// The folder named by the environment variable GAME_DATA_PATH, else "save" under the working
        /// folder; created when asked.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Prints `url: address` instead of opening it.</summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("url: " + url);
        }

        /// <summary>There is no web page around the player: the script is dropped.</summary>
        public static void ExternalEval(string script)
        {
        }

        /// <summary>Asks the player to stop: at the end of the frame, OnApplicationQuit and FrameLoop.hasQuit.</summary>
        public static void Quit()
        {
            FrameLoop.quitAsked = true;
        }
    }
}
