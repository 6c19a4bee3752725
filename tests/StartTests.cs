using Xunit;

public class StartTests
{
    [Fact]
    public void TitleThenTapShowsTheGamePageWithTheHeroAndTheFirstTutorial()
    {
        Play.Start();
        string printed = Play.Do("wait 2");
        Assert.Contains("music: dungeonintro0", printed);
        Assert.Contains("Anim-logo_0024_Image-12", Play.Screen());
        Play.Do("wait 3.8");
        Assert.Contains("\"Tap to proceed\"", Play.Screen());

        Play.Do("tap 0 0", "wait 3");
        string screen = Play.Screen();
        Assert.StartsWith("PageGame", screen);
        Assert.Contains("GridBg", screen);
        Assert.Contains("CharacterTile", screen);
        Assert.Contains("FSpeechBubble", screen);
        Assert.Contains("\"Welcome\"", screen);
    }
}
