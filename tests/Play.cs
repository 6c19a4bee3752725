using System;
using System.Diagnostics;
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
        string folder = saveFolder ?? NewSaveFolder();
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

    /// <summary>
    /// A new start of the game: the player in a process of its own, reading the script from its
    /// standard input, with that save folder. Returns what it printed.
    /// </summary>
    public static string Run(string saveFolder, params string[] lines)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        info.RedirectStandardInput = true;
        info.RedirectStandardOutput = true;
        info.Environment["GAME_DATA_PATH"] = saveFolder;
        using (Process player = Process.Start(info))
        {
            player.StandardInput.Write(string.Join("\n", lines) + "\n");
            player.StandardInput.Close();
            string printed = player.StandardOutput.ReadToEnd();
            player.WaitForExit();
            return printed;
        }
    }

    public static string NewSaveFolder()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    }

    public static string Screen()
    {
        return FRenderer.Dump();
    }

    /// <summary>Title page, then a tap, then the game page.</summary>
    public static void ToGame(string saveFolder = null)
    {
        Start(saveFolder);
        Do("wait 2");
        CloseLeftovers();
        Do("tap 0 0", "wait 3");
    }

    /// <summary>
    /// The game's popup singletons outlive a scene: a bubble or popup left up by an earlier test
    /// in this process would block the swipes of the next one.
    /// </summary>
    public static void CloseLeftovers()
    {
        ContextualPopupManager.Instance.Hide();
        while (PopupManager.Instance.IsAPopupDisplayed())
        {
            PopupManager.Instance.HideTopPopup();
        }
    }
}
