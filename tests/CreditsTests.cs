/*
 * Drives the game through Play's scripted input: the pause menu opens the Credits page, each link
 * button is tapped, a swipe scrolls the page, and Escape or the back button leaves it. Screen
 * dumps and the printed "url: " lines are checked against the taps. The second test opens a
 * contextual bubble on the Credits page to check that Escape closes it first and only a second
 * Escape leaves the page.
 */
using System;
using Xunit;

public class CreditsTests
{
    [Fact]
    public void CreditsButtonsOpenTheirAddressesADragScrollsAndBackReturnsToTheGame()
    {
        // Pause menu, Credits; the names, then a drag up brings the lower buttons above the bottom band.
        string printed = Play.Run(Play.NewSaveFolder(), "wait 2", "tap 0 0", "wait 3", "tap -80 -204", "wait 1",
            "tap -80 -204", "wait 1", "tap 0 96", "wait 1", "dump",
            "tap 84 173.8", "wait 0.3", "tap -64.7 132.4", "wait 0.3",
            "swipe 0 -100 0 100", "wait 1", "dump",
            "tap -74.7 -17", "wait 0.3", "tap -102.7 -83.4", "wait 0.3", "tap 0.3 -83.4", "wait 0.3",
            "tap 93.9 -83.4", "wait 0.3", "tap -88.7 -124.8", "wait 0.3",
            "tap -111 -222.5", "wait 1", "dump");
        // One piece comes before the first dump, then one per dump that shows the Credits page;
        // the last dump shows the game page, so it falls inside the third piece.
        string[] screens = printed.Split("PageCredits (");
        Assert.Contains("FLabel \"Credits\"", screens[1]);
        Assert.Contains("FLabel \"Thanks\"", screens[1]);
        Assert.Contains("FSliceButton (-74.7, -216.8)", screens[1]);
        Assert.Contains("FSliceButton (-74.7, -17.0)", screens[2]);
        string[] urls = {
            "http://twitter.com/example_developer", "http://www.artist.example/",
            "http://boneswiper.example/store.php?platform=android", "https://twitter.com/boneswiper",
            "https://www.facebook.com/ExampleGames", "mailto:contact@games.example?Subject=BoneSwiper%20v1%20feedback",
            "mailto:subscribe@games.example?Subject=Subscribe%20me%20BoneSwiper%20v1" };
        // Assert.Equal on the arrays checks order and count, so each of the seven link taps must
        // open exactly one address, in this order.
        string[] opened = Array.FindAll(printed.Split('\n'), line => line.StartsWith("url: "));
        Assert.Equal(Array.ConvertAll(urls, url => "url: " + url), opened);
        Assert.Equal(3, screens.Length);
        Assert.Contains("PageGame (", screens[2]);
    }

    [Fact]
    public void EscapeOnCreditsClosesABubbleAndOnlyTheNextEscapeGoesBack()
    {
        Play.ToGame();
        // A tutorial bubble left from game start would otherwise take the first tap.
        ContextualPopupManager.Instance.Hide();
        Play.Do("tap -80 -204", "wait 1", "tap 0 96", "wait 1");
        Assert.IsType<PageCredits>(Main.instance.currentPage);
        ContextualPopupManager.Instance.Show("Hello", 100f, UnityEngine.Vector2.zero, null);
        // The wait lets the bubble finish appearing before Escape is pressed.
        Play.Do("wait 1.5", "key Escape", "wait 1");
        Assert.False(ContextualPopupManager.Instance.IsABubbleDisplayed());
        Assert.IsType<PageCredits>(Main.instance.currentPage);
        Play.Do("key Escape", "wait 1");
        Assert.IsType<PageGame>(Main.instance.currentPage);
    }
}
