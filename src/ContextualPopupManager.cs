/*
 * Shows one speech bubble at a time, built from pseudo-HTML text, over a dimming veil in the main
 * popups container. Show first hides any current bubble. It then sets the shared
 * FSpeechBubbleManager defaults, adds the veil and shows the bubble with a pop transition. When a
 * node is given, the bubble can follow it, with a see-through hole cut in the veil. A tap on the
 * veil or a screen resize calls Hide, which removes the veil, fades the bubble out and
 * unsubscribes from resize. Because Show calls Hide before subscribing, there is at most one
 * SignalResize subscription while a bubble is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContextualPopupManager
{
    private static readonly ContextualPopupManager instance;
    protected Veil _veil;
    protected FSpeechBubble _bubble;
    public static UnityEngine.Color bgColor;

    static ContextualPopupManager()
    {
        instance = new ContextualPopupManager();
        bgColor = new UnityEngine.Color(70f / 255, 80f / 255, 70f / 255);
    }

    private ContextualPopupManager()
    {
        _veil = new Veil(0.7f);
        // Replaces the veil's default tap target, which is PopupManager's outside-tap handler, so
        // a tap on this veil hides the bubble instead.
        _veil.tappedAction = HandleTap;
    }

    protected void HandleResize(bool wasOrientationChange)
    {
        Hide();
    }

    protected void HandleTap(Veil veil)
    {
        Hide();
    }

    public static ContextualPopupManager Instance
    {
        get
        {
            return instance;
        }
    }

    public bool IsABubbleDisplayed()
    {
        return _bubble != null;
    }

    protected void StyleBorder(FDrawingSprite draw)
    {
        draw.SetLineJointStyle(FTDrawingJointStyle.MITER);
        draw.SetLineThickness(2f);
        draw.SetLineColor(new Color(0.1f, 0.1f, 0f, 1f));
        draw.PushBottomBorder(2f, new UnityEngine.Color(0f, 0f, 0f, 0f));
        draw.PushBottomBorder(1f, new UnityEngine.Color(0.1f, 0.1f, 0.1f, 1f));
    }

    public void Show(string html, float width, Vector2 pos, object actionsDelegate,
        FNode followedNode = null,
        bool showArrow = true,
        float pointerMargin = 30f,
        List<FSizedContainer> containers = null,
        float holeWidth = 0f,
        float holeHeight = 0f,
        float forceShowDuration = 1f)
    {
        Hide();
        // The veil ignores taps until forceShowDuration has passed, so the bubble stays up for at
        // least that long.
        _veil.ForceActivateTapOutside(forceShowDuration);

        // Width is capped at 70% of the screen width; on a 1000-wide screen a requested 900
        // becomes 700.
        if(width > Futile.screen.width * 0.7f)
        {
            width = Futile.screen.width * 0.7f;
        }

        string fontFile = "helvetica48";
        FPseudoHtmlText fText = new FPseudoHtmlText(fontFile, html, Config.pseudoHtmlTextParams, containers, width, PseudoHtmlTextAlign.Center, 1f, actionsDelegate);
        // These defaults are written before the bubble manager's Show call so the new bubble picks
        // them up.
        FSpeechBubbleManager.Instance.defaultContainer = Main.instance.popupsContainer;
        FSpeechBubbleManager.Instance.defaultBackgroundColor = bgColor;
        FSpeechBubbleManager.Instance.defaultStyleBorderAction = StyleBorder;
        FSpeechBubbleManager.Instance.defaultContentMarginX = 10f;
        FSpeechBubbleManager.Instance.defaultContentMarginY = 10f;
        FSpeechBubbleManager.Instance.defaultContainer.AddChild(_veil);
        _bubble = FSpeechBubbleManager.Instance.Show(fText, pos, pointerMargin);
        _bubble.shadow.x = 2f;
        _bubble.shadow.y = -2f;
        _bubble.shadow.alpha = 0.5f;

        if(!showArrow)
        {
            // Without an arrow, the bubble is resized to its current size with a zero pointer and
            // zero margin.
            _bubble.SetSizeAndPointer(_bubble.width, _bubble.height, Vector2.zero, 0f);
        }
        FSpeechBubbleManager.TransitionPop(_bubble);

        if(followedNode != null)
        {
            // A wrapper container is inserted into the bubble's parent and the bubble is moved
            // into it, so the follower moves the bubble and the hole sprite together.
            FContainer container = new FContainer();
            _bubble.container.AddChild(container);

            container.AddChild(_bubble);

            _bubble.nodeFollower = new FNodeFollower(container, followedNode);

            FSprite holeSprite;
            // Unequal hole sizes use a white sprite stretched per axis; equal sizes, including
            // both zero, use the circle sprite.
            if(holeWidth != holeHeight)
            {
                holeSprite = new FSprite("Atlases/menus0_White");
            }
            else
            {
                holeSprite = new FSprite("holecircle");
            }
            holeSprite.SetPosition(pos);
            container.AddChild(holeSprite);
            // The default hole spans three times pointerMargin; with margin 30 the sprite is 90
            // units wide. A nonzero holeWidth or holeHeight then overrides that axis.
            holeSprite.scale = pointerMargin * 2f * 1.5f / holeSprite.textureRect.width;

            if(holeWidth != 0f)
            {
                holeSprite.scaleX = holeWidth / holeSprite.textureRect.width;
            }
            if(holeHeight != 0f)
            {
                holeSprite.scaleY = holeHeight / holeSprite.textureRect.height;
            }

            _veil.SetHole(holeSprite);
        }
        else
        {
            _veil.SetHole(null);
        }

        Futile.screen.SignalResize += HandleResize;
    }

    public bool Hide()
    {
        if(_bubble != null)
        {
            _veil.RemoveFromContainer();
            FSpeechBubbleManager.TransitionFadeOut(_bubble, 0f);
            _bubble = null;
            Futile.screen.SignalResize -= HandleResize;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hides the bubble only once the veil's tap activation has fired. The result is true if a
    /// bubble was displayed when called, whether or not it was hidden.
    /// </summary>
    public bool HideIfMinimumDisplayDuration()
    {
        if(_veil.TapActivated()) {return Hide();}
        return _bubble != null;
    }
}
