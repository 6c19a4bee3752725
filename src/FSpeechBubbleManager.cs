using System;
using UnityEngine;

/// <summary>
/// Makes speech bubbles around a content node, placed next to a point (above it when there is
/// room in the visible area, else below), with the defaults below for what is not given, and
/// animates them in (TransitionPop) and out (TransitionFadeOut).
/// </summary>
public class FSpeechBubbleManager
{
    protected const float POP_DURATION = 0.3f;
    protected const float FADE_OUT_DURATION = 0.25f;

    private static FSpeechBubbleManager _instance;

    /// <summary>
    /// Container new bubbles go in; the stage when null.
    /// </summary>
    public FContainer defaultContainer;
    public Color defaultBackgroundColor = Color.white;
    /// <summary>
    /// Called with each new bubble's border drawing to set its line style.
    /// </summary>
    public Action<FDrawingSprite> defaultStyleBorderAction;
    public float defaultContentMarginX = 10f;
    public float defaultContentMarginY = 10f;
    /// <summary>
    /// Length of the pointer between the bubble's body and the pointed point's margin.
    /// </summary>
    public float defaultPointerLength = 10f;

    public static FSpeechBubbleManager Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new FSpeechBubbleManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Area (stage coordinates) bubbles are kept in: the whole screen.
    /// </summary>
    public Rect defaultVisibleArea
    {
        get
        {
            return new Rect(-Futile.screen.halfWidth, -Futile.screen.halfHeight, Futile.screen.width, Futile.screen.height);
        }
    }

    /// <summary>
    /// Shows the content (sized from itself) in a bubble pointing at a stage position, pointerMargin
    /// short of it, with the defaults for the rest.
    /// </summary>
    public FSpeechBubble Show(FNode content, Vector2 pointerPosition, float pointerMargin)
    {
        Vector2 size = SizedContainerUtils.SizeOf(content);
        return Show(content, size.x * Mathf.Abs(content.scaleX), size.y * Mathf.Abs(content.scaleY),
            defaultContentMarginX, defaultContentMarginY, pointerPosition, defaultPointerLength, pointerMargin,
            defaultBackgroundColor, defaultContainer, defaultVisibleArea, defaultStyleBorderAction);
    }

    /// <summary>
    /// Shows the content in a bubble of its size plus the margins, in the container, pointing at a
    /// stage position: the body sits pointerMargin + pointerLength above the point (below it when
    /// there is no room above), kept inside the visible area (stage coordinates) as far as it fits.
    /// </summary>
    public FSpeechBubble Show(FNode content, float contentWidth, float contentHeight,
        float contentMarginX, float contentMarginY, Vector2 pointerPosition, float pointerLength,
        float pointerMargin, Color backgroundColor, FContainer container, Rect visibleArea,
        Action<FDrawingSprite> styleBorderAction)
    {
        if(container == null)
        {
            container = Futile.stage;
        }

        FSpeechBubble bubble = new FSpeechBubble(true);
        bubble.backgroundColor = backgroundColor;
        if(styleBorderAction != null)
        {
            styleBorderAction(bubble.border);
        }

        float width = contentWidth + contentMarginX * 2f;
        float height = contentHeight + contentMarginY * 2f;
        float gap = pointerMargin + pointerLength;

        Vector2 centre;
        centre.x = Place(pointerPosition.x, width, visibleArea.xMin, visibleArea.xMax);
        float above = pointerPosition.y + gap + height * 0.5f;
        float below = pointerPosition.y - gap - height * 0.5f;
        if(above + height * 0.5f <= visibleArea.yMax)
        {
            centre.y = above;
        }
        else if(below - height * 0.5f >= visibleArea.yMin)
        {
            centre.y = below;
        }
        else
        {
            // Fits on neither side: the side with more room, kept inside the area.
            bool aboveRoomier = visibleArea.yMax - pointerPosition.y >= pointerPosition.y - visibleArea.yMin;
            centre.y = Place(aboveRoomier ? above : below, height, visibleArea.yMin, visibleArea.yMax);
        }

        container.AddChild(bubble);
        Vector2 localCentre = container.GlobalToLocal(centre);
        bubble.SetPosition(localCentre);
        bubble.SetSizeAndPointer(width, height, container.GlobalToLocal(pointerPosition) - localCentre, pointerMargin);

        bubble.AddChild(content);
        content.SetPosition(Vector2.zero);

        return bubble;
    }

    /// <summary>
    /// Centre of a span of that size placed on value, moved inside [min, max] when it fits there.
    /// </summary>
    protected static float Place(float value, float size, float min, float max)
    {
        if(size >= max - min)
        {
            return (min + max) * 0.5f;
        }
        return Mathf.Clamp(value, min + size * 0.5f, max - size * 0.5f);
    }

    /// <summary>
    /// Pops the bubble in: it grows from nearly nothing to its scale with a slight overshoot.
    /// </summary>
    public static void TransitionPop(FSpeechBubble bubble)
    {
        float scale = bubble.scale;
        bubble.scale = scale * 0.1f;
        GoTweenConfig config = new GoTweenConfig()
            .floatProp("scale", scale)
            .setEaseType(GoEaseType.BackOut);
        Go.to(bubble, POP_DURATION, config);
    }

    /// <summary>
    /// After delay seconds, fades the bubble out, then removes it (with the wrapper its follower
    /// moves, if any) and stops its follower.
    /// </summary>
    public static void TransitionFadeOut(FSpeechBubble bubble, float delay)
    {
        GoTweenConfig config = new GoTweenConfig()
            .floatProp("alpha", 0f)
            .setDelay(delay)
            .onComplete(HandleFadeOutComplete);
        Go.to(bubble, FADE_OUT_DURATION, config);
    }

    protected static void HandleFadeOutComplete(AbstractGoTween tween)
    {
        FSpeechBubble bubble = (tween as GoTween).target as FSpeechBubble;
        if(bubble != null)
        {
            bubble.Dismiss();
        }
    }
}
