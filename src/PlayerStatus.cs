/*
 * A 90 by 90 status tile with a sun or moon icon whose split fill shows a ratio, plus a kill
 * counter with a grave icon. SetDayNight swaps the icon when the day flag changes, then tweens or
 * sets the split. Layout puts the icon in the bottom-right corner and the counter in the top-left.
 */
using UnityEngine;

public class PlayerStatus : FLayoutContainer
{
    public PlayerStatus()
    {
        _day = true;
        _dayNight = new FSplitSprite("sun");
        _dayNight.bottomColor = Color.white;
        _dayNight.topColor = Color.white;
        _dayNight.bottomAlpha = 0.15f;
        _dayNight.topAlpha = 0.75f;
        AddChild(_dayNight);
        // _day is already true, so no swap happens here; this only sets the split for a full ratio
        // without animation.
        SetDayNight(true, 1f, false);
        _kills = new FIconAndLabel(new FSprite("grave"), 2f, new FLabel("helvetica48", "0", Config.textParams), 2f, 0.75f, 100f);
        AddChild(_kills);
        _width = 90;
        _height = 90;
    }

    public void SetKills(int k)
    {
        _kills.text = "" + k;
    }

    #region Day / night
    FIconAndLabel _kills;
    FSplitSprite _dayNight;
    bool _day;
    protected GoTween _splitRatioAnim;

    protected void HandleSplitRatioAnimDone(AbstractGoTween tween)
    {
        _splitRatioAnim = null;
    }
    
    public void SetDayNight(bool day, float ratio, bool animated = true)
    {
        if(_day != day)
        {
            _day = day;
            if(_day)
            {
                _dayNight.SetElementByName("sun");
            }
            else
            {
                _dayNight.SetElementByName("moon");
            }
        }

        // A running tween is destroyed first so two tweens never drive splitRatio at once.
        if(_splitRatioAnim != null)
        {
            _splitRatioAnim.destroy();
        }

        // The sprite stores the inverse of the ratio: a ratio of 0.25 gives splitRatio 0.75.
        if(1f - ratio != _dayNight.splitRatio)
        {
            if(animated)
            {   
                GoTweenConfig cfg = new GoTweenConfig()
                    .floatProp("splitRatio", 1f - ratio)
                    .onComplete(HandleSplitRatioAnimDone)
                    .setEaseType(GoEaseType.ExpoOut);
                _splitRatioAnim = Go.to(_dayNight, 0.33f, cfg);
            }
            else
            {
                _dayNight.splitRatio = 1f - ratio;
            }
        }
    }
    #endregion

    public override bool Layout()
    {
        // The icon is 60% of the tile width, 54 units at width 90. It is then offset so its right
        // and bottom edges meet the tile's edges.
        _dayNight.scale = _width * 0.6f / _dayNight.textureRect.width;
        _dayNight.x = _width * 0.5f - _dayNight.textureRect.width * _dayNight.scaleX * 0.5f;
        _dayNight.y = -_height * 0.5f + _dayNight.textureRect.height * _dayNight.scaleY * 0.5f;

        // The counter sits against the top-left corner, inset by 1 unit on each axis.
        _kills.x = -_width * 0.5f + _kills.textRect.width * _kills.scaleX * 0.5f + 1;
        _kills.y = _height * 0.5f - _kills.textRect.height * _kills.scaleY * 0.5f - 1;

        base.Layout();

        return false;
    }

    public void CleanBeforeExit()
    {
    }
}
