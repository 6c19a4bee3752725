using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Node effects made of GoKit tweens: fades, color fades, flashes, bumps and endless oscillations.
/// A node runs at most one of these effects per property group (alpha, color, scale, position): a
/// new one stops the old one first. Flashes, bumps and oscillations come back to where the node
/// was, when they end or are cancelled; fades stay where they got to.
/// </summary>
public class FxUtils
{
    /// <summary>Length of the oscillations, which run until cancelled.</summary>
    protected const float FOREVER = 1000000f;
    /// <summary>How long a Flash takes to fade.</summary>
    protected const float FLASH_DURATION = 0.4f;

    private const string ALPHA = "alpha";
    private const string COLOR = "color";
    private const string SCALE = "scale";
    private const string POSITION = "position";

    /// <summary>
    /// A running effect: its tween, and what puts the node back (null for fades).
    /// </summary>
    private sealed class Effect
    {
        public GoTween tween;
        public Action restore;
    }

    private static readonly Dictionary<FNode, Dictionary<string, Effect>> _effects = new Dictionary<FNode, Dictionary<string, Effect>>();

    protected FxUtils()
    {
    }

    //--- Fades

    /// <summary>
    /// Tweens alpha from its current value to 1.
    /// </summary>
    public static GoTween FadeIn(FNode node, float duration)
    {
        return FadeTo(node, 1f, duration);
    }

    /// <summary>
    /// Tweens alpha to 0; the node stays in its container.
    /// </summary>
    public static GoTween FadeOut(FNode node, float duration)
    {
        return FadeOut(node, duration, false);
    }

    /// <summary>
    /// Tweens alpha to 0, then removes the node from its container when remove is true.
    /// </summary>
    public static GoTween FadeOut(FNode node, float duration, bool remove)
    {
        GoTweenConfig config = new GoTweenConfig().floatProp("alpha", 0f);
        return Run(node, ALPHA, duration, config, null, remove ? (Action)node.RemoveFromContainer : null);
    }

    public static GoTween FadeTo(FNode node, float alpha, float duration)
    {
        GoTweenConfig config = new GoTweenConfig().floatProp("alpha", alpha);
        return Run(node, ALPHA, duration, config, null, null);
    }

    /// <summary>
    /// Tweens the sprite's color (alpha included), then removes the sprite from its container when
    /// remove is true.
    /// </summary>
    public static GoTween FadeColorTo(FSprite sprite, Color color, float duration, bool remove)
    {
        GoTweenConfig config = new GoTweenConfig().colorProp("color", color);
        return Run(sprite, COLOR, duration, config, null, remove ? (Action)sprite.RemoveFromContainer : null);
    }

    //--- Flash and bump

    /// <summary>
    /// Lights the sprite up with the color, added to its texture (additive shader), fading out in
    /// FLASH_DURATION; then its own shader and color come back.
    /// </summary>
    public static GoTween Flash(FSprite sprite, Color color)
    {
        Stop(sprite, COLOR);
        FShader shader = sprite.shader;
        Color spriteColor = sprite.color;
        Action restore = () =>
        {
            sprite.shader = shader;
            sprite.color = spriteColor;
        };
        sprite.shader = FShader.AdditiveColor;
        sprite.color = new Color(color.r, color.g, color.b, spriteColor.a);
        GoTweenConfig config = new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, spriteColor.a));
        return Run(sprite, COLOR, FLASH_DURATION, config, restore, restore);
    }

    /// <summary>
    /// Scales the node at once by factor, then eases it back to its scale over duration.
    /// </summary>
    public static GoTween Bump(FNode node, float duration, float factor)
    {
        Stop(node, SCALE);
        float scaleX = node.scaleX;
        float scaleY = node.scaleY;
        Action restore = () =>
        {
            node.scaleX = scaleX;
            node.scaleY = scaleY;
        };
        node.scaleX = scaleX * factor;
        node.scaleY = scaleY * factor;
        GoTweenConfig config = new GoTweenConfig()
            .floatProp("scaleX", scaleX)
            .floatProp("scaleY", scaleY)
            .setEaseType(GoEaseType.ExpoOut);
        return Run(node, SCALE, duration, config, restore, null);
    }

    //--- Oscillations: a sine of the given period (seconds) around the current value, whose peak
    //--- reaches the given value; they run until CancelActions, which puts the value back. The sine
    //--- runs on the tween's time, so they are not eased.

    /// <summary>
    /// Swings x towards toX and y towards toY.
    /// </summary>
    public static GoTween Oscil(FNode node, float period, float toX, float toY)
    {
        Stop(node, POSITION);
        float x = node.x;
        float y = node.y;
        GoTweenConfig config = new GoTweenConfig()
            .oscillateFloatProp("x", toX, period)
            .oscillateFloatProp("y", toY, period)
            .setEaseType(GoEaseType.Linear);
        return Run(node, POSITION, FOREVER, config, () => { node.x = x; node.y = y; }, null);
    }

    public static GoTween OscilAlpha(FNode node, float period, float toAlpha)
    {
        Stop(node, ALPHA);
        float alpha = node.alpha;
        GoTweenConfig config = new GoTweenConfig().oscillateFloatProp("alpha", toAlpha, period).setEaseType(GoEaseType.Linear);
        return Run(node, ALPHA, FOREVER, config, () => { node.alpha = alpha; }, null);
    }

    public static GoTween OscilScale(FNode node, float period, float toScaleX, float toScaleY)
    {
        Stop(node, SCALE);
        float scaleX = node.scaleX;
        float scaleY = node.scaleY;
        GoTweenConfig config = new GoTweenConfig()
            .oscillateFloatProp("scaleX", toScaleX, period)
            .oscillateFloatProp("scaleY", toScaleY, period)
            .setEaseType(GoEaseType.Linear);
        return Run(node, SCALE, FOREVER, config, () => { node.scaleX = scaleX; node.scaleY = scaleY; }, null);
    }

    public static GoTween OscilColor(FSprite sprite, float period, Color toColor)
    {
        Stop(sprite, COLOR);
        Color color = sprite.color;
        GoTweenConfig config = new GoTweenConfig().oscillateColorProp("color", toColor, period).setEaseType(GoEaseType.Linear);
        return Run(sprite, COLOR, FOREVER, config, () => { sprite.color = color; }, null);
    }

    //--- Cancel

    /// <summary>
    /// Stops every effect of this class on the node; flashes, bumps and oscillations put the node
    /// back as it was before them. Tweens made elsewhere keep running.
    /// </summary>
    public static void CancelActions(FNode node)
    {
        Dictionary<string, Effect> effects;
        if (node == null || !_effects.TryGetValue(node, out effects))
        {
            return;
        }
        _effects.Remove(node);
        foreach (Effect effect in effects.Values)
        {
            End(effect);
        }
    }

    //---

    /// <summary>
    /// Starts the tween as the node's effect for that group, after stopping the one running. When
    /// the tween completes, the effect is forgotten, then onDone runs.
    /// </summary>
    private static GoTween Run(FNode node, string group, float duration, GoTweenConfig config, Action restore, Action onDone)
    {
        Stop(node, group);
        Effect effect = new Effect();
        effect.restore = restore;
        config.onComplete(tween =>
        {
            Forget(node, group, effect);
            if (onDone != null)
            {
                onDone();
            }
        });
        Dictionary<string, Effect> effects;
        if (!_effects.TryGetValue(node, out effects))
        {
            effects = new Dictionary<string, Effect>();
            _effects.Add(node, effects);
        }
        effects[group] = effect;
        effect.tween = Go.to(node, duration, config);
        return effect.tween;
    }

    /// <summary>
    /// Ends the node's effect of that group, if any, putting the node back.
    /// </summary>
    private static void Stop(FNode node, string group)
    {
        Dictionary<string, Effect> effects;
        Effect effect;
        if (_effects.TryGetValue(node, out effects) && effects.TryGetValue(group, out effect))
        {
            Forget(node, group, effect);
            End(effect);
        }
    }

    private static void End(Effect effect)
    {
        if (effect.tween != null)
        {
            effect.tween.destroy();
        }
        if (effect.restore != null)
        {
            effect.restore();
        }
    }

    private static void Forget(FNode node, string group, Effect effect)
    {
        Dictionary<string, Effect> effects;
        Effect current;
        if (_effects.TryGetValue(node, out effects) && effects.TryGetValue(group, out current) && current == effect)
        {
            effects.Remove(group);
            if (effects.Count == 0)
            {
                _effects.Remove(node);
            }
        }
    }
}
