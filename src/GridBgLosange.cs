/*
 * Draws one diamond-shaped grid cell with a day or night background texture and a red centre
 * overlay. The overlay fades in and blinks faster as the warning level rises. Hit tests a touch
 * against a shrunk central rectangle.
 */
using System;
using UnityEngine;

public class GridBgLosange : FSizedContainer
{
    protected GridBg _gridBg;
    protected FSprite _bg;
    protected FSprite _bgCenter;
    protected bool _bgCenterOn;

    protected Rect _hitRect;

    public GridBgLosange(GridBg gridBg)
    {
        _gridBg = gridBg;

        _bg = new FSprite("grid_losange_day");
        _width = _bg.textureRect.width;
        _height = _bg.textureRect.height;

        // The hit area is 70% of the sprite on each axis and is offset by the sprite's anchor. For
        // example, a 100x80 sprite anchored at 0.5 gives a 70x56 rect from (-35,-28) to (35,28).
        _hitRect.width = _width * 0.7f;
        _hitRect.height = _height * 0.7f;
        _hitRect.x = -_bg.anchorX * _hitRect.width;
        _hitRect.y = -_bg.anchorY * _hitRect.height;

        AddChild(_bg);
        _bgCenter = new FSprite("grid_losange_center");
        _bgCenter.color = new Color(0.4f,0,0);
        // _bgCenterOn records the fade state, so Warning starts a fade only when the level crosses
        // zero, not on every call.
        _bgCenter.alpha = 0;
        _bgCenterOn = false;
        AddChild(_bgCenter);
    }
    public virtual void Night()
    {
        _bg.SetElementByName("grid_losange_night");
    }
    public virtual void Day()
    {
        _bg.SetElementByName("grid_losange_day");
    }
    public virtual void Warning(int lvl, float ratio)
    {
        if (lvl <= 0)
        {
            if (_bgCenterOn)
            {
                FxUtils.FadeOut(_bgCenter, 0.25f);
                _bgCenterOn = false;
            }
        }
        else
        {
            if (!_bgCenterOn)
            {
                FxUtils.FadeIn(_bgCenter, 0.25f);
                _bgCenterOn = true;
            }
            // Red rises linearly by 0.07 over the ratio: ratio 0 gives 0.4 and ratio 1 gives 0.47.
            _bgCenter.color = new Color(0.4f+ratio*(0.1f-0.03f), 0, 0);

            // Level 1 cancels any blink. Level 2 blinks with a 0.3 timing argument. Every level
            // above 2 takes the last branch with 0.15.
            if (lvl == 1)
            {
                BlinkUtil.Cancel(_bgCenter);
            }
            else if (lvl == 2)
            {
                BlinkUtil.Go(_bgCenter, float.MaxValue, 0.3f, 0.75f);
            }
            else//lvl == 3
            {
                BlinkUtil.Go(_bgCenter, float.MaxValue, 0.15f, 0.75f);
            }
        }
    }
    public bool Hit(FTouch touch)
    {
        // The touch is converted into _bg's local space, which is the space _hitRect was built in.
        Vector2 p = _bg.GetLocalTouchPosition(touch);

        return (_hitRect.Contains(p));
    }
}
