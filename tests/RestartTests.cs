/*
 * Plays three arrow-key turns on the game page, opens the menu and taps Restart twice; the second
 * tap answers the "restart?" prompt. The test then checks the new page, the session id, the single
 * tile left (the hero, type 0) and that the global turn total equals the finished session's turns
 * plus the new session's.
 */
using System.Linq;
using Xunit;

/// <summary>
/// Restart, confirmed from the menu, starts a new session with only the hero; the totals add the
/// finished session up.
/// </summary>
public class RestartTests
{
    [Fact]
    public void ConfirmedRestartFromTheMenuStartsANewSessionWithOnlyTheHeroAndTotalsAddUp()
    {
        PageGame page = Play.ToGame();
        Play.Do("key LeftArrow", "wait 1", "key UpArrow", "wait 1", "key RightArrow", "wait 1.5");
        GenericProgressData progress = GenericProgressData.Instance;
        int turns = progress.currentGameSession.turns;

        // Hides any tutorial bubble so that the menu taps reach the page.
        ContextualPopupManager.Instance.Hide();
        Play.Do("wait 0.5", "tap -80 -204", "wait 1");
        Play.TapLabel("Restart");
        Assert.Contains("\"restart?\"", Play.Screen());
        Play.TapLabel("Restart");
        Play.Do("wait 3");

        Assert.Equal(1, progress.sessionId);
        PageGame newPage = (PageGame)Main.instance.currentPage;
        Assert.NotSame(page, newPage);
        GridTile[] tiles = Play.GridOf(newPage).tiles.Where(t => t != null).ToArray();
        Assert.Single(tiles);
        Assert.Equal(0, ((CharacterTile)tiles[0]).type1);
        Assert.Equal(turns + progress.currentGameSession.turns, progress.GetGlobalGameSessionData().turns);
    }
}
