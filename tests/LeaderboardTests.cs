using Xunit;

/// <summary>
/// Leaderboards from the pause menu show the "total_kills" board with the best score reported.
/// </summary>
public class LeaderboardTests
{
    [Fact]
    public void TheMenuLeaderboardsShowTheReportedKills()
    {
        Play.ToGame();
        SocialManager.Instance.ReportScore(3, "total_kills", true);

        ContextualPopupManager.Instance.Hide();
        Play.Do("wait 0.5", "tap -80 -204", "wait 1");
        string printed = Play.TapLabel("Leaderboards");

        Assert.Contains("leaderboard: total_kills 3\n", printed.Replace("\r", ""));
    }
}
