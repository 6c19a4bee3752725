using Xunit;

/// <summary>
/// Issue 8, job 9: Leaderboards from the menu show the "total_kills" board with the best score
/// reported, after a game over and its Restart.
/// </summary>
public class LeaderboardTests
{
    [Fact]
    public void AfterGameOverAndRestartTheMenuLeaderboardsShowTheKillsOfTheLostGame()
    {
        PageGame page = GameOverTests.FreshGame();
        GameOverTests.Die(GameOverTests.GridOf(page));
        int kills = GenericProgressData.Instance.currentGameSession.kills;

        GameOverTests.TapLabel("Restart");
        Play.Do("wait 3");
        Assert.Equal(1, GenericProgressData.Instance.sessionId);
        Assert.Single(GameOverTests.GridOf((PageGame)Main.instance.currentPage).tiles, t => t != null);

        ContextualPopupManager.Instance.Hide();
        Play.Do("wait 0.5", "tap -80 -204", "wait 1");
        string printed = GameOverTests.TapLabel("Leaderboards");

        Assert.Contains("leaderboard: total_kills " + kills + "\n", printed.Replace("\r", ""));
    }
}
