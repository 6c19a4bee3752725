using Xunit;

public class MenuTests
{
    // The game page's bottom buttons (pause, sound, rotation lock) and the pause menu's items.
    const string Pause = "tap -80 -204", Sound = "tap 0 -204", Lock = "tap 80 -204";

    static string Screen(string printed, int index)
    {
        return printed.Split("PageGame (")[index + 1];
    }

    [Fact]
    public void PauseShowsTheMenuWhoseRestartAndResetTutoAskToConfirmAndCancelOrATapOutsideClose()
    {
        // The first tap closes the welcome tutorial's bubble; the game is not over.
        string printed = Play.Run(Play.NewSaveFolder(), "wait 2", "tap 0 0", "wait 3", Pause, "wait 1",
            Pause, "wait 1", "dump", "tap 150 200", "wait 1", "dump",
            Pause, "wait 1", "tap 0 -56", "wait 1", "dump", "tap 0 -31.5", "wait 1", "dump",
            Pause, "wait 1", "tap 0 58", "wait 1", "dump");
        foreach (string item in new[] { "Credits", "Reset tuto", "Leaderboards", "Statistics", "Restart" })
        {
            Assert.Contains("FLabel \"" + item + "\"", Screen(printed, 0));
        }
        Assert.DoesNotContain("LosangePopup", Screen(printed, 1));
        Assert.Contains("\"restart?\"", Screen(printed, 2));
        Assert.Contains("\"Cancel\"", Screen(printed, 2));
        Assert.DoesNotContain("LosangePopup", Screen(printed, 3));
        Assert.Single(printed.Split('\n'), line => line.Contains("pagegame_"));
        Assert.Contains("\"tutorials?\"", Screen(printed, 4));
        Assert.Contains("\"Cancel\"", Screen(printed, 4));
    }

    [Fact]
    public void SoundButtonMutesAndUnmutesAndLockButtonTogglesTheLockWithItsPictoAndWobble()
    {
        string printed = Play.Run(Play.NewSaveFolder(), "wait 2", "tap 0 0", "wait 3", Pause, "wait 1",
            Sound, "wait 1", "dump",
            Pause, "wait 1", "tap 0 -56", "wait 1", "tap 0 71.5", "wait 3", "dump",
            Sound, "wait 1", "dump",
            Lock, "wait 0.1", "dump", "wait 1", "dump", Lock, "wait 3.5", "dump");
        // From the first screen after muting to the screen after restarting: the pause menu's sound,
        // the restart and the new game page's music are all silent.
        string muted = printed.Substring(printed.IndexOf("sound_off_night"));
        muted = muted.Substring(0, muted.LastIndexOf("sound_off_night"));
        Assert.Contains("pagegame_", muted);
        Assert.DoesNotContain("sound: ", muted);
        Assert.DoesNotContain("music: ", muted);
        Assert.Contains("sound_on_night", Screen(printed, 2));
        Assert.Contains("sound: soundon0", printed);
        // Locking: lock picto and sound, the stage wobbles, then settles back.
        Assert.Contains("sound: lock0", printed);
        Assert.Contains("pictos/vlock_on_night", Screen(printed, 3));
        Assert.DoesNotContain("FSprite pictos/vlock_on_night (80.0, -204.0)", Screen(printed, 3));
        Assert.Contains("FSprite pictos/vlock_on_night (80.0, -204.0)", Screen(printed, 4));
        Assert.Contains("sound: unlock0", printed);
        Assert.Contains("FSprite pictos/vlock_off_night (80.0, -204.0)", Screen(printed, 5));
    }
}
