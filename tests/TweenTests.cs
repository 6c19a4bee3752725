/*
 * Steps the game clock with Play.Do and checks tween results at chosen times. One test covers a
 * page fade that swaps the page while a white sprite covers the screen. The other covers popups
 * sliding between an off-screen start and the centre.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// GoKit tweens as Main's fades and PopupManager's slides run them.
/// </summary>
public class TweenTests
{
    [Fact]
    public void FadeToPageSwapsThePageOnlyOnceCoveredThenDropsTheFadeSprite()
    {
        Play.Start();
        Play.Do("wait 2");
        Page title = Main.instance.currentPage;
        Assert.IsType<PageTitle>(title);

        Main.instance.FadeToPage(PageType.PageCredits);
        // The fade sprite is expected to be the stage's last child, drawn over everything, and to
        // start fully transparent.
        FNode fade = Futile.stage.GetChildAt(Futile.stage.GetChildCount() - 1);
        Assert.Equal("Futile_White", ((FSprite)fade).element.name);
        Assert.Equal(0f, fade.alpha);

        Play.Do("wait 0.25");
        // At 0.25 s the screen is not yet covered, so the old page must still be current.
        Assert.Same(title, Main.instance.currentPage);

        // Half the duration to cover, then 0.1 s before the swap.
        Play.Do("wait 0.4");
        Assert.IsType<PageCredits>(Main.instance.currentPage);
        Assert.Null(title.container);
        Assert.Same(fade, Futile.stage.GetChildAt(Futile.stage.GetChildCount() - 1));
        Assert.True(fade.alpha > 0.8f);

        // By 1.25 s in total the sprite has been removed from the stage.
        Play.Do("wait 0.6");
        Assert.Null(fade.container);
    }

    [Fact]
    public void PopupSlidesInToTheCentreAndAPopupHiddenMidwaySlidesOutAndGoes()
    {
        Play.Start();
        Play.Do("wait 1.5");
        Popup popup = new Popup("Title", "Text", "OK", null, null, null, null);
        PopupManager.Instance.Show(popup);
        // Show starts the popup one and a half screen heights up, above the screen, and 0.6 s
        // later it has slid to y 0.
        Assert.Equal(Futile.screen.height * 1.5f, popup.y);
        Play.Do("wait 0.6");
        Assert.Equal(0f, popup.y, 2);

        Popup second = new Popup("Second", "Text", "OK", null, null, null, null);
        PopupManager.Instance.Show(second);
        Play.Do("wait 0.1");
        // Hiding the second popup 0.1 s into its slide makes the first one top at once, while the
        // second slides back out until it leaves the stage.
        PopupManager.Instance.HideTopPopup();
        Assert.Same(popup, PopupManager.Instance.TopPopup());
        Play.Do("wait 0.6");
        Assert.Null(second.container);
        Assert.Equal(Futile.screen.height * 1.5f, second.y, 2);
        Assert.Equal(0f, popup.y, 2);
        PopupManager.Instance.HideTopPopup();
        Play.Do("wait 0.6");
        Assert.False(PopupManager.Instance.IsAPopupDisplayed());
    }
}
