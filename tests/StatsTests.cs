/*
 * Opens the statistics page from the game menu after giving the session a known set of picks,
 * kills and rewinds. It checks the totals part and the session part of the dump, the share line
 * and the return to the same game page, first with a tap and then with Escape.
 */
using UnityEngine;
using Xunit;

public class StatsTests
{
    [Fact]
    public void StatisticsShowTotalsSessionAndPicksShareTheirTextAndBackOrEscapeReturnToTheSameGame()
    {
        Play.ToGame();
        // A new game whatever earlier tests left; no bubble (a tutorial's, or an earlier test's
        // left unarmed) may hold Escape.
        Main.instance.StartNewGame();
        Play.Do("wait 2");
        ContextualPopupManager.Instance.Hide();
        Play.Do("wait 1");
        Page game = Main.instance.currentPage;
        GameSessionData session = GenericProgressData.Instance.currentGameSession;
        // A weapon pick at level 4, a food pick at level 2, a kill of enemy 1002 and two rewinds,
        // which the page shows as "twice".
        session.PickWeapon(4);
        session.PickFood(2);
        session.KillEnemy(1002);
        session.rewindCount = 2;

        // These two taps open the statistics page, as the next check confirms.
        Play.Do("tap -80 -204", "wait 1", "tap 0 -18", "wait 1");
        string screen = Play.Screen();
        Assert.IsType<PageStats>(Main.instance.currentPage);
        // The "Current" label splits the dump: everything before it is the totals part, everything
        // from it on is the session part.
        string total = screen.Substring(0, screen.IndexOf("\"Current\""));
        string current = screen.Substring(screen.IndexOf("\"Current\""));
        foreach (string label in new[] { "Total", "duration", "Played", "Killed", "Best", "score" })
        {
            Assert.Contains("FLabel \"" + label + "\"", total);
        }
        // The totals show one more than the session id.
        Assert.Contains("FLabel \"" + (GenericProgressData.Instance.sessionId + 1) + "\"", total);
        // The session's picks: weapons up to level 4, food level 2, enemies up to 1002, with counts.
        Assert.Contains("FLabel \"" + session.kills + "\"", current);
        Assert.Contains("FLabel \"twice\"", current);
        Assert.Contains("FSprite weapon1", current);
        Assert.DoesNotContain("FSprite weapon2", current);
        Assert.Contains("FSprite food0", current);
        Assert.Contains("FSprite shield0", current);
        Assert.Contains("FSprite enemy2_health0", current);
        Assert.DoesNotContain("FSprite enemy3_health0", current);

        // This tap prints the share text.
        string shared = Play.Do("tap 105 -222.5", "wait 0.5");
        Assert.Contains("share: My BoneSwiper stats ( available for iOS and Android http://boneswiper.example/store.php?platform=auto )", shared);
        // This tap goes back to the very same game page object, not a new one.
        Play.Do("tap -111 -222.5", "wait 1");
        Assert.Same(game, Main.instance.currentPage);
        // The menu stays open on return: Statistics again, then Escape.
        Play.Do("tap 0 -18", "wait 1");
        Assert.IsType<PageStats>(Main.instance.currentPage);
        Play.Do("key Escape", "wait 1");
        Assert.Same(game, Main.instance.currentPage);
        Assert.False(FrameLoop.hasQuit);
    }
}
