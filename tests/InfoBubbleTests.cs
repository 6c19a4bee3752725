/*
 * Taps the game page's badges and checks the speech bubble each one opens, how it closes, and what
 * the day/night bubble says for several countdown values.
 */
using System;
using Xunit;

public class InfoBubbleTests
{
    /// <summary>
    /// Returns the dump from the first speech bubble to its end, or null when none is shown, so
    /// Contains checks may also match later nodes.
    /// </summary>
    static string Bubble()
    {
        string screen = Play.Screen();
        int at = screen.IndexOf("FSpeechBubble");
        return at < 0 ? null : screen.Substring(at);
    }

    [Fact]
    public void ATapOnABadgeOpensItsBubbleAndAKeyOrATapClosesIt()
    {
        Grid grid = Play.GridOf(Play.ToGame());
        SwipeTests.Clear(grid, 0, 0);
        ContextualPopupManager.Instance.Hide();
        Play.Do("wait 0.5", "tap 0 178", "wait 0.5");
        Assert.Contains("\"Night\"", Bubble());
        // The bubble shows 25 while dayCountdown is 24, one more than the countdown; the theory
        // below gives 6 to "7".
        Assert.Contains("\"25\"", Bubble());
        Assert.Equal(24, SwipeTests.Session.dayCountdown);
        Play.Do("key Space", "wait 0.5");
        Assert.Null(Bubble());

        // Enemy and danger countdowns are set so the move below does not bring an enemy that would
        // change the kills bubble.
        SwipeTests.Session.enemyCountdown = 3;
        SwipeTests.Session.dangerZoneCountdown = 1;
        SwipeTests.Key("RightArrow");
        ContextualPopupManager.Instance.Hide();
        Play.Do("wait 0.5", "tap 0 -139", "wait 0.5");
        string bubble = Bubble();
        Assert.Contains("\"kills\"", bubble);
        Assert.Contains("\"This\"", bubble);
        Assert.Contains("\"around.\"", bubble);
        // A tap away from the badge closes the bubble, as Space did above.
        Play.Do("tap 100 -200", "wait 0.5");
        Assert.Null(Bubble());
        Assert.Equal(2, SwipeTests.Session.turns);
    }

    [Theory]
    [InlineData(-1, "\"grid\"")]
    [InlineData(0, "\"Last\"")]
    [InlineData(6, "\"7\"")]
    public void TheDayNightBubbleTellsTheTurnsLeft(int dayCountdown, string word)
    {
        Grid grid = Play.GridOf(Play.ToGame());
        ContextualPopupManager.Instance.Hide();
        SwipeTests.Session.dayCountdown = dayCountdown;
        Play.Do("wait 0.5", "tap 0 178", "wait 0.5");
        Assert.Contains(word, Bubble());
    }
}
