using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the player does: a fresh scene, a save folder of its own, player script
/// commands, and what the game printed.
/// </summary>
public static class Play
{
    static StringWriter _out;

    /// <summary>Builds the scene with an empty save folder and starts capturing the printed lines.</summary>
    public static void Start(string saveFolder = null)
    {
        string folder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
        _out = new StringWriter();
        Console.SetOut(_out);
        ScriptPlayer.Start();
    }

    /// <summary>Runs script lines; returns what was printed meanwhile.</summary>
    public static string Do(params string[] lines)
    {
        _out.GetStringBuilder().Clear();
        foreach (string line in lines)
        {
            ScriptPlayer.Command(line);
        }
        return _out.ToString();
    }

    public static string Screen()
    {
        return FRenderer.Dump();
    }

    /// <summary>Title page, then a tap, then the game page.</summary>
    public static void ToGame(string saveFolder = null)
    {
        Start(saveFolder);
        Do("wait 2", "tap 0 0", "wait 3");
    }
}
