/*
 * Checks that a popup's pseudo-HTML text wraps into several lines, each kept inside the popup's
 * content width. It also checks that tapping a popup button runs only that button's action and
 * takes the popup off screen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's UI library (FPseudoHtmlText, FLayoutContainer, popups) as the pages use it.
/// </summary>
public class HtmlTextTests
{
    [Fact]
    public void PopupWrapsItsTextAndItsButtonsRunTheirActionAndCloseItWithoutTheCloseAction()
    {
        Play.Start();
        Play.Do("wait 1.5");
        PopupManager.Instance.ShowInfo("Info", "A text long enough to be cut into lines <style text-color='#FF0000'>that the popup keeps</style> inside its width");
        Popup info = PopupManager.Instance.TopPopup();
        Play.Do("wait 0.6");
        // The text wraps to the popup's width less its content margins.
        List<FLabel> words = Play.Nodes(info.pseudoHtmlText).OfType<FLabel>().ToList();
        // More than two distinct word heights means the text wrapped onto at least three lines.
        Assert.True(words.Select(l => l.LocalToGlobal(Vector2.zero).y).Distinct().Count() > 2);
        foreach (FLabel word in words)
        {
            Rect r = word.textRect;
            // Half the popup width less its content margin, plus 0.5 of slack for rounding, bounds
            // both edges of every word.
            float half = info.width * 0.5f - Popup.contentMargin + 0.5f;
            Assert.InRange(word.LocalToGlobal(new Vector2(r.x, 0)).x, -half, half);
            Assert.InRange(word.LocalToGlobal(new Vector2(r.x + r.width, 0)).x, -half, half);
        }
        // After OK, the popup has no container, so it is off the stage, and it is no longer the
        // top popup.
        Play.Do(Play.Tap(Play.Button(info, "OK")), "wait 0.6");
        Assert.Null(info.container);
        Assert.NotSame(info, PopupManager.Instance.TopPopup());

        int yes = 0, no = 0, closed = 0;
        Popup popup = new Popup("Sure?", "Text", "Yes", "No", p => yes++, p => no++, p => closed++);
        PopupManager.Instance.Show(popup);
        Play.Do("wait 0.6");
        Play.Do(Play.Tap(Play.Button(popup, "Yes")), "wait 0.6");
        Assert.Equal(1, yes);
        Assert.Equal(0, no);
        // Closing through a button must not also call the close action.
        Assert.Equal(0, closed);
        Assert.Null(popup.container);
        Assert.False(PopupManager.Instance.IsAPopupDisplayed());
    }
}
