using System.Globalization;
using System.Text.Json;
using Xunit;

/// <summary>
/// The hero dies, the score goes to "total_kills", and the game-over losange shows (and a tap
/// reopens it); the best-score rule it rests on.
/// </summary>
public class GameOverTests
{
    static readonly string[] Keys = { "LeftArrow", "UpArrow", "RightArrow", "DownArrow" };

    /// <summary>Arrow keys round and round (a key also closes a tutorial bubble) until the hero dies.</summary>
    static string Die(Grid grid)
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
        PageGame page = Play.ToGame();
        GenericProgressData.Instance.currentGameSession.kills = 6;
        string printed = Die(Play.GridOf(page));
        int kills = GenericProgressData.Instance.currentGameSession.kills;

        Assert.Contains("sound: maledeath0", printed);
        Assert.Equal(1, GenericProgressData.Instance.currentGameSession.died);
        string screen = Play.Screen();
        Assert.Contains("FSprite losange_menu", screen);
        foreach (string word in new[] { "Game", "Over", "killed", kills + "", "enemies-", "Restart", "Statistics", "Best score!" })
        {
            Assert.Contains("FLabel \"" + word + "\"", screen);
        }
        Assert.Contains("leaderboard: total_kills " + kills, Play.Printed(SocialManager.Instance.ShowLeaderboards));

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

    [Fact]
    public void BestScoreIsTheMostKillsOfAnySavedSessionOrTheLiveOneTiesIncluded()
    {
        Play.ToGame();
        GenericProgressData progress = GenericProgressData.Instance;
        progress.currentGameSession.kills = 5;
        // The session's log stays JSON where the decimal separator is a comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        string log = Play.Printed(progress.GameOver);
        CultureInfo.CurrentCulture = culture;
        log = log.Substring(log.IndexOf("log: "));
        JsonElement json = JsonDocument.Parse(log.Substring(log.IndexOf('{'))).RootElement;
        Assert.Equal(5, json.GetProperty("kills").GetInt32());
        Assert.True(json.GetProperty("durationSeconds").GetDouble() > 0);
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
