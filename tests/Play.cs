using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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

    /// <summary>
    /// A first start in-process: the progress and session singletons read back from the new save
    /// folder through their own calls, then the title page and its tap to the game page.
    /// </summary>
    public static PageGame ToGame(string saveFolder = null)
    {
        Start(saveFolder);
        GenericProgressData.Instance.Load();
        GenericProgressData.Instance.ResetCurrentGameSession();
        Do("wait 2");
        CloseLeftovers();
        Do("tap 0 0", "wait 3");
        return (PageGame)Main.instance.currentPage;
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

    /// <summary>Every node under the container, depth-first.</summary>
    public static IEnumerable<FNode> Nodes(FContainer container)
    {
        for (int i = 0; i < container.GetChildCount(); i++)
        {
            FNode node = container.GetChildAt(i);
            yield return node;
            if (node is FContainer)
            {
                foreach (FNode child in Nodes((FContainer)node)) yield return child;
            }
        }
    }

    public static Grid GridOf(Page page)
    {
        return Nodes(page).OfType<Grid>().Single();
    }

    /// <summary>The slice button labelled so under the container.</summary>
    public static FSliceButton Button(FContainer container, string label)
    {
        return Nodes(container).OfType<FSliceButton>().First(b => b.labelA != null && b.labelA.text == label);
    }

    /// <summary>A player "tap" line at the node's global position.</summary>
    public static string Tap(FNode node)
    {
        Vector2 p = node.LocalToGlobal(Vector2.zero);
        return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y);
    }

    /// <summary>Taps the button whose label shows that text on the screen, then waits a second.</summary>
    public static string TapLabel(string text)
    {
        Match m = Regex.Match(Screen(), "FLabel \"" + Regex.Escape(text) + "\" \\((-?[0-9.]+), (-?[0-9.]+)\\)");
        Assert.True(m.Success, text + " not on screen");
        return Do("tap " + m.Groups[1].Value + " " + m.Groups[2].Value, "wait 1");
    }

    /// <summary>What a call of the game prints, trimmed.</summary>
    public static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        action();
        Console.SetOut(console);
        return printed.ToString().Trim();
    }
}
