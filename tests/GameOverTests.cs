using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Issue 8, job 6: the hero dies, the score goes to "total_kills", and the game-over losange shows
/// (and a tap reopens it); the best-score rule it rests on.
/// </summary>
public class GameOverTests
{
    static readonly string[] Keys = { "LeftArrow", "UpArrow", "RightArrow", "DownArrow" };

    /// <summary>
    /// A first start in-process: a new save folder, and the progress and session singletons read
    /// back from it through their own calls, then the title tap to the game page.
    /// </summary>
    internal static PageGame FreshGame()
    {
        Play.Start();
        GenericProgressData.Instance.Load();
        GenericProgressData.Instance.ResetCurrentGameSession();
        Play.Do("wait 2");
        Play.CloseLeftovers();
        Play.Do("tap 0 0", "wait 3");
        return (PageGame)Main.instance.currentPage;
    }

    internal static Grid GridOf(PageGame page)
    {
        for (int i = 0; i < page.GetChildCount(); i++)
        {
            if (page.GetChildAt(i) is Grid grid)
            {
                return grid;
            }
        }
        return null;
    }

    /// <summary>Taps the button whose label shows that text on the screen.</summary>
    internal static string TapLabel(string text)
    {
        Match m = Regex.Match(Play.Screen(), "FLabel \"" + Regex.Escape(text) + "\" \\((-?[0-9.]+), (-?[0-9.]+)\\)");
        Assert.True(m.Success, text + " not on screen");
        return Play.Do("tap " + m.Groups[1].Value + " " + m.Groups[2].Value, "wait 1");
    }

    /// <summary>Arrow keys round and round (a key also closes a tutorial bubble) until the hero dies.</summary>
    internal static string Die(Grid grid)
    {
        string printed = "";
        for (int i = 0; i < 4000 && !grid.gameover; i++)
        {
            printed += Play.Do("key " + Keys[i % 4], "wait 0.6");
        }
        Assert.True(grid.gameover, "the hero did not die");
        return printed + Play.Do("wait 1.5");
    }

    [Fact]
    public void HeroDeathReportsTheKillsAndShowsTheGameOverLosangeThatATapClosesAndReopens()
    {
        PageGame page = FreshGame();
        string printed = Die(GridOf(page));
        int kills = GenericProgressData.Instance.currentGameSession.kills;

        Assert.Contains("sound: maledeath0", printed);
        Assert.Equal(1, GenericProgressData.Instance.currentGameSession.died);
        string screen = Play.Screen();
        Assert.Contains("FSprite losange_menu", screen);
        foreach (string word in new[] { "Game", "Over", "killed", kills + "", "Restart", "Statistics", "Best score!" })
        {
            Assert.Contains("FLabel \"" + word + "\"", screen);
        }
        Assert.Contains(kills == 1 ? "\"enemy-\"" : "\"enemies-\"", screen);
        Assert.Contains("leaderboard: total_kills " + kills, Printed(SocialManager.Instance.ShowLeaderboards));

        // A tutorial bubble from the last turn would take the first tap.
        ContextualPopupManager.Instance.Hide();
        for (int i = 0; i < 2; i++)
        {
            Play.Do("tap 150 230", "wait 0.5");
            Assert.DoesNotContain("LosangePopup", Play.Screen());
            Assert.False(page.IsLosangeShown());
            Play.Do("tap 150 230", "wait 0.5");
            Assert.Contains("\"Statistics\"", Play.Screen());
        }
    }

    /// <summary>What a call of the game prints (Play captures the console).</summary>
    internal static string Printed(System.Action action)
    {
        System.IO.TextWriter console = System.Console.Out;
        System.IO.StringWriter printed = new System.IO.StringWriter();
        System.Console.SetOut(printed);
        action();
        System.Console.SetOut(console);
        return printed.ToString();
    }

    [Fact]
    public void BestScoreIsTheMostKillsOfAnySavedSessionOrTheLiveOneTiesIncluded()
    {
        FreshGame();
        GenericProgressData progress = GenericProgressData.Instance;
        progress.currentGameSession.kills = 5;
        progress.GameOver();
        Main.instance.StartNewGame();
        Play.Do("wait 3");

        Assert.Equal(1, progress.sessionId);
        Assert.Equal(0, progress.currentGameSession.kills);
        Assert.Equal(5, progress.maxKills);
        progress.currentGameSession.kills = 6;
        Assert.Equal(6, progress.maxKills);
        Assert.Equal(5, new GameSessionData(0).kills);
    }
}
