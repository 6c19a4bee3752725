/*
 * Runs a first start in its own process and dumps the title at 2 s, at 5.8 s, then the game page
 * after a tap. Splitting on "PageTitle (" gives the lines printed before the first dump (the intro
 * music), then each of the two title dumps. The second test shows a bubble on the title and checks
 * that Escape closes it without quitting.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TitleThenTapShowsTheGamePageWithTheHeroAndTheFirstTutorial()
    {
        string printed = Play.Run(Play.NewSaveFolder(), "wait 2", "dump", "wait 3.8", "dump", "tap 0 0", "wait 3", "dump");
        string[] screens = printed.Split("PageTitle (");
        Assert.Contains("music: dungeonintro0", screens[0]);
        Assert.Contains("Anim-logo_0024_Image-12", screens[1]);
        Assert.DoesNotContain("\"Tap to proceed\"", screens[1]);
        Assert.Contains("\"Tap to proceed\"", screens[2]);
        string game = printed.Substring(printed.IndexOf("PageGame ("));
        Assert.Contains("GridBg", game);
        Assert.Contains("CharacterTile", game);
        Assert.Contains("FSpeechBubble", game);
        Assert.Contains("\"Welcome\"", game);
    }

    [Fact]
    public void EscapeOnTheTitleClosesABubbleWithoutQuitting()
    {
        Play.Start();
        Play.Do("wait 2");
        ContextualPopupManager.Instance.Show("Hello", 100f, Vector2.zero, null);
        Play.Do("wait 1.5", "key Escape", "wait 0.1");
        Assert.False(ContextualPopupManager.Instance.IsABubbleDisplayed());
        Assert.False(FrameLoop.hasQuit);
    }
}
