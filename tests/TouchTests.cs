using Xunit;

/// <summary>
/// Futile's touch dispatch and resize signal as the game's own nodes (Veil, Popup,
/// FPageGameButton, Page) use them.
/// </summary>
public class TouchTests
{
    [Fact]
    public void GameButtonUnderTheTutorialVeilIsNotTouchedThenMutesOnceTheVeilIsGone()
    {
        string printed = Play.Run(Play.NewSaveFolder(), "wait 2", "tap 0 0", "wait 3",
            "tap 0 -204", "wait 1", "dump", "tap 0 -204", "wait 1", "dump");
        string[] screens = printed.Split("PageGame (");
        Assert.Equal(3, screens.Length);
        Assert.Contains("sound_on", screens[1]);
        Assert.DoesNotContain("Welcome", screens[1]);
        Assert.DoesNotContain("Veil", screens[1]);
        Assert.Contains("sound_off", screens[2]);
    }

    [Fact]
    public void PopupVeilTakesATapOnlyAfterItsDelayAndTheButtonsBelowGetNone()
    {
        Play.ToGame();
        bool muted = FSoundManager.isMuted;
        int closed = 0;
        Popup popup = new Popup("Title", "Text", "OK", null, null, null, p => closed++);
        PopupManager.Instance.Show(popup);
        // Before the veil's one second delay, a tap outside the popup is taken but does nothing.
        Play.Do("wait 0.6", "tap 0 -230");
        Assert.True(PopupManager.Instance.IsAPopupDisplayed());
        // The game's sound button lies under the popup's background: the front-most node takes it.
        Play.Do("wait 0.6", "tap 0 -204", "tap 0 -230", "wait 0.6");
        Assert.Equal(muted, FSoundManager.isMuted);
        Assert.Equal(1, closed);
        Assert.False(PopupManager.Instance.IsAPopupDisplayed());
        Assert.Null(popup.container);
    }

    [Fact]
    public void PopupLaysItselfOutAgainWhenTheScreenTurns()
    {
        Play.Start();
        Play.Do("wait 1.5");
        Popup popup = new Popup("Title", "Text", "OK", null, null, null, null);
        PopupManager.Instance.Show(popup);
        Play.Do("wait 0.6");
        Assert.Equal(310f, popup.width, 2);
        Assert.True(popup.height > popup.width);

        Play.Do("resize 960 640", "wait 0.1");
        Assert.Equal(480f, Futile.screen.width);
        Assert.Equal(310f, popup.height, 2);
        Assert.Equal(279f, popup.width, 2);
        Play.Do("resize 640 960", "wait 0.1");
        Assert.Equal(310f, popup.width, 2);
        PopupManager.Instance.HidePopup(popup);
    }
}
