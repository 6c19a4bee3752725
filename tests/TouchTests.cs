using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 3: Futile's touch dispatch and resize signal as the game's own nodes (Veil, Popup,
/// FPageGameButton, Page) use them.
/// </summary>
public class TouchTests
{
    /// <summary>Every node under the container, depth-first.</summary>
    public static IEnumerable<FNode> All(FContainer container)
    {
        for (int i = 0; i < container.GetChildCount(); i++)
        {
            FNode node = container.GetChildAt(i);
            yield return node;
            if (node is FContainer)
            {
                foreach (FNode child in All((FContainer)node)) yield return child;
            }
        }
    }

    /// <summary>The slice button labelled so under the container.</summary>
    public static FSliceButton Button(FContainer container, string label)
    {
        return All(container).OfType<FSliceButton>().First(b => b.labelA != null && b.labelA.text == label);
    }

    /// <summary>A player "tap" line at the node's global position.</summary>
    public static string Tap(FNode node)
    {
        Vector2 p = node.LocalToGlobal(Vector2.zero);
        return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y);
    }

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
