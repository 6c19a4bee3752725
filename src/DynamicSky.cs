/*
 * Colors a two-tone sky sprite from a position in a repeating day cycle, optionally darkened for
 * bad weather. Both color paths are sampled at the wrapped day progress, scaled down in bad
 * weather, and pushed to the bottom and top colors. Flashes jump to given colors and tween back to
 * the current ones. While a flash runs, day progress changes are only stored, and the flash's
 * completion handler reapplies them.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// A bicolor FSprite whose colors are computed from the path of a day/night cycle.
/// The day period goes from 0 to 1.  This cycle is simulated infinitively with floats so any value is correct.
/// </summary>
public class DynamicSky : FBicolorSprite
{
    protected float _dayProgress;
    protected bool _badWeather;

    /// <summary>
    /// Non-null only while a flash tween runs; the dayProgress setter checks it to hold off color
    /// updates.
    /// </summary>
    protected GoTween flashing;

    protected GoTween badWheatherAnim;

    public DynamicSky(string elementName) : this(Futile.atlasManager.GetElementWithName(elementName))
    {
    }

    protected ColorPath _bottomColorPath = new ColorPath(new []
    {
        new Color(245.0f / 255.0f, 200.0f / 255.0f, 20.0f / 255.0f), // 0 - Sunset
        new Color(139.0f / 255.0f, 224.0f / 255.0f, 240.0f / 255.0f), // 0.25 - Day
        new Color(139.0f / 255.0f, 224.0f / 255.0f, 240.0f / 255.0f), // 0.5 - Day
        new Color(64.0f / 255.0f, 111.0f / 255.0f, 116.0f / 255.0f), // 0.75 - Night
        new Color(16.0f / 255.0f, 29.0f / 255.0f, 42.0f / 255.0f),  // 1.0 - Night
    });

    protected ColorPath _topColorPath = new ColorPath(new[]
    {
        new Color(149.0f / 255.0f, 234.0f / 255.0f, 240.0f / 255.0f),  // 0 - Sunset
        new Color(189.0f / 255.0f, 244.0f / 255.0f, 250.0f / 255.0f), // 0.25 - Day
        new Color(189.0f / 255.0f, 244.0f / 255.0f, 250.0f / 255.0f), // 0.5 - Day
        new Color(16.0f / 255.0f, 29.0f / 255.0f, 42.0f / 255.0f),  // 0.75 - Night
        new Color(16.0f / 255.0f, 29.0f / 255.0f, 42.0f / 255.0f),  // 1.0 - Night
    });

    public DynamicSky(FAtlasElement element) : base(element)
    {
        // With _dayProgress still 0, the sky starts on the first entry of each path.
        UpdateColors();
    }

    protected void UpdateColors()
    {
        // Multiplying the color scales alpha too, so alpha is restored to 1 afterwards; e.g. the
        // day bottom's red channel 139/255 (about 0.55) becomes about 0.46 in bad weather.
        float badm = _badWeather ? 0.85f : 1.0f;
        var bc = _bottomColorPath.SetProgress(_dayProgress) * badm;
        bc.a = 1.0f;
        var tc = _topColorPath.SetProgress(_dayProgress) * badm;
        tc.a = 1.0f;
        bottomColor = bc;
        topColor = tc;
    }

    #region Accessors

    public virtual float dayProgress
    {
        get { return _dayProgress; }
        // Wrapping keeps the fractional part, so 1.3 becomes 0.3 and -0.25 becomes 0.75.
        set {
            // The day progress is always forced to be between 0 and 1.
            float newV = value - (float)Math.Floor(value);

            // Note : while a flash is running, the colors are left to the flash animation.
            if (_dayProgress != newV)
            {
                _dayProgress = newV;
                if (flashing == null)
                {
                    UpdateColors();
                }
            }
        }
    }

    public virtual bool badWeather
    {
        get { return _badWeather; }
        set {
            if (_badWeather != value)
            {
                _badWeather = value;
                // Old colors are captured before recomputing so that clearing bad weather can fade
                // from the dark sky to the new one over 0.5 seconds.
                var oldTC = topColor;
                var oldBC = bottomColor;
                UpdateColors();      
                if (_badWeather)
                {
                    FlashWhite();
                }
                else
                {
                    Flash(0.5f, oldBC, oldTC);
                }
            }
        }
    }

    #endregion

    #region Lightnings

    public virtual void FlashWhite()
    {
        Flash(0.4f, Futile.white, Futile.white);
    }

    public virtual void FlashBlack()
    {
        Flash(0.5f, new Color(0, 0, 0), new Color(0, 0, 0));
    }

    public virtual void FlashRed()
    {
        Flash(0.5f, new Color(0.5f, 0, 0), new Color(0.75f, 0, 0));
    }

    public virtual void Flash(float duration, Color startBottomColor, Color startTopColor)
    {
        // A running flash is destroyed first, so a new flash replaces it instead of competing with
        // it.
        if (flashing != null)
        {
            flashing.destroy();
        }

        // The colors in place now become the tween's targets; the start colors are shown at once
        // and the tween, driving the topColor and bottomColor properties, brings them back
        // linearly.
        var topC = _topColor;
        var bottomC = _bottomColor;

        bottomColor = startBottomColor;
        topColor = startTopColor;

        var config = new GoTweenConfig()
            .colorProp("topColor", topC)
            .colorProp("bottomColor", bottomC)
            .onComplete(HandleFlashingDone);
        config.setEaseType(GoEaseType.Linear);

        flashing = Go.to(this, duration, config);
    }

    protected void HandleFlashingDone(AbstractGoTween tween)
    {
        flashing = null;
        // Recomputing here applies any day progress set while the flash was running.
        UpdateColors();
    }

    #endregion
}
