// Stand-in for the BLLogs log server client: each log prints one line instead of being sent.
using System;

/// <summary>The game-session log client: Send prints `log: GAME_ID session json` (no network).</summary>
public class BLLogs
{
    /// <summary>Seconds between two sends to the server (kept only).</summary>
    public static int SCHEDULE_DURATION = 60;

    /// <summary>The game's name in the logs.</summary>
    public static string GAME_ID = "";

    static BLLogs _instance;

    BLLogs()
    {
    }

    public static BLLogs Instance
    {
        get
        {
            if (_instance == null) _instance = new BLLogs();
            return _instance;
        }
    }

    /// <summary>Prints the session's log on one line.</summary>
    public void Send(int sessionId, string json)
    {
        string oneLine = (json ?? string.Empty).Replace("\r", " ").Replace("\n", " ");
        Console.Out.WriteLine("log: " + GAME_ID + " " + sessionId + " " + oneLine);
    }
}
