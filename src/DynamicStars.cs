using System;
using UnityEngine;

/*
 * Starts are visible only under a specific day progress.
 * Their alpha is computed slowly and dinamically with a single property for performance (no textures needed).
 */
public class DynamicStar : FSprite
{
    protected float _period;
    protected float _periodRatio;
    protected float _alphaBase;
    protected float _scaleBase;

    public DynamicStar() : base("Atlases/bg0_White")
    {
        // Move the alpha a tiny bit creating a twinkle effect
        _alphaBase = RXRandom.Range(0.25f, 0.75f);
        _period = RXRandom.Range(0.5f, 2.0f);
        // Angular speed so that one sine cycle takes _period seconds. For example, a period of 0.5
        // s gives 4π rad/s.
        _periodRatio = 2 * Mathf.PI / _period;
        // Small random rotation
        rotation = RXRandom.Float(360);
        // The base texture is reduced to a size of about one unit, with a random ratio.
        this.scale = 1.0f / this.textureRect.width * RXRandom.Range(0.5f, 1.5f);
    }

    public void HandleUpdate()
    {
        // Alpha swings ±0.1 around its base, so it stays within 0.15 to 0.85.
        // Time.realtimeSinceStartup ignores Time.timeScale.
        alpha = _alphaBase + 0.1f * Mathf.Sin(Time.realtimeSinceStartup * _periodRatio);
    }
}

/*
 * A container of stars :
 * - instancing a fixed count of stars
 * - the whole container is faded in and out with the day progress
 * - the stars are only updated while visible
 */
public class DynamicStars : FContainer
{
    /// <summary>
    /// The update and resize loops index children 0 to STARS_COUNT-1. They rely on the stars being
    /// the first children and on this count not changing after construction.
    /// </summary>
    public static int STARS_COUNT = 50;

    protected float _dayProgress;

    /// <summary>
    /// Alpha is 0 up to 0.5, ramps to 1 by 0.75 and stays at 1 to the end. Wrapping from late night
    /// back to 0 hides the stars at once.
    /// </summary>
    protected ColorPath _colorPath = new ColorPath(new[]
    {
        new Color(1.0f, 1.0f, 1.0f, 0.0f),
        new Color(1.0f, 1.0f, 1.0f, 0.0f), // 0.25 - Early day
        new Color(1.0f, 1.0f, 1.0f, 0.0f), // 0.5 - Late day
        new Color(1.0f, 1.0f, 1.0f, 1.0f), // 0.75 - Early night
        new Color(1.0f, 1.0f, 1.0f, 1.0f), // 1.0 - Late night
    });

    protected float _w;
    protected float _h;

    #region Lifecycle

    public DynamicStars()
    {
        for (int i = 0; i < STARS_COUNT; i++)
        {
            DynamicStar node = new DynamicStar();
            AddChild(node);
        }

        // At progress 0 the path gives alpha 0, so the container starts hidden with no update
        // handler.
        UpdateColors();
    }

    protected void HandleUpdate()
    {
        for (int i = 0; i < STARS_COUNT; i++)
        {
            DynamicStar child = GetChildAt(i) as DynamicStar;
            child.HandleUpdate();
        }
    }

    public override void HandleAddedToStage()
    {
        // Back on the stage while visible, the handler dropped at removal is subscribed again,
        // once.
        Futile.instance.SignalUpdate -= HandleUpdate;
        if (_isVisible) Futile.instance.SignalUpdate += HandleUpdate;
        base.HandleAddedToStage();
    }

    public override void HandleRemovedFromStage()
    {
        // Removing a delegate that was never added does nothing, so this is harmless when hidden.
        Futile.instance.SignalUpdate -= HandleUpdate;
        base.HandleRemovedFromStage();
    }

    #endregion

    #region Private and protected methods

    protected void UpdateColors()
    {
        var color = _colorPath.SetProgress(_dayProgress);
        alpha = color.a;
        var visible = alpha > 0.0f;
        // The handler is added or removed only when visibility flips, so it is never subscribed
        // twice.
        if (visible != _isVisible)
        {
            isVisible = visible;
            if (_isVisible)
            {
                Futile.instance.SignalUpdate += HandleUpdate;
            }
            else
            {
                Futile.instance.SignalUpdate -= HandleUpdate;
            }
        }
    }

    public void Resize(float w, float h)
    {
        _w = w;
        _h = h;
        for (int i = 0; i < STARS_COUNT; i++)
        {
            DynamicStar child = GetChildAt(i) as DynamicStar;
            // Stars are scattered uniformly over the full screen around the origin, with new
            // random positions on every resize.
            child.SetPosition(new Vector2(RXRandom.Range(-Futile.screen.halfWidth, Futile.screen.halfWidth), RXRandom.Range(-Futile.screen.halfHeight, Futile.screen.halfHeight)));
        }
    }

    #endregion

    #region Accessors

    public virtual float dayProgress
    {
        get { return _dayProgress; }
        set
        {
            // The day progress is always forced to be between 0 and 1.
            float newV = value - (float)Math.Floor(value);
            if (_dayProgress != newV)
            {
                _dayProgress = newV;
                UpdateColors();
            }
        }
    }

    #endregion
}
