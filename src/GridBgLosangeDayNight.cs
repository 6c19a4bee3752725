/*
 * Shows day or night progress as a sun or moon sprite split into a full-alpha part and a
 * one-third-alpha part. SetDayNight sets the split from a progress ratio, either instantly or
 * through a 0.33-second tween.
 */
using System;
using UnityEngine;

public class GridBgLosangeDayNight : GridBgLosange
{
	protected FSplitSprite _dayNight;

	private bool _day;

	protected GoTween _splitRatioAnim;

	public static float RATIO_MARGIN = 0.05f;

	public GridBgLosangeDayNight(GridBg gridBg)
		: base(gridBg)
	{
		this._day = false;
		this._dayNight = new FSplitSprite("moon");
		this._dayNight.bottomColor = Color.white;
		this._dayNight.topColor = Color.white;
		this._dayNight.bottomAlpha = 0.33f;
		this._dayNight.topAlpha = 1f;
		base.AddChild(this._dayNight);
		this.SetDayNight(false, 1f, false);
	}

	protected void HandleSplitRatioAnimDone(AbstractGoTween tween)
	{
		this._splitRatioAnim = null;
	}

	public void SetDayNight(bool day, float ratio, bool animated = true)
	{
		if (!Config.SWIPE_MODE_THREES)
		{
			// Outside this mode the ratio is squeezed into 0.05 to 0.95: 0 becomes 0.05 and 1
			// becomes 0.95.
			ratio = GridBgLosangeDayNight.RATIO_MARGIN + ratio * (1f - 2f * GridBgLosangeDayNight.RATIO_MARGIN);
		}
		if (this._day != day)
		{
			this._day = day;
			if (this._day)
			{
				this._dayNight.SetElementByName("sun");
			}
			else
			{
				this._dayNight.SetElementByName("moon");
			}
		}
		// A running tween is destroyed first so it cannot keep driving splitRatio against the new
		// target.
		if (this._splitRatioAnim != null)
		{
			this._splitRatioAnim.destroy();
		}
		// The sprite stores the inverse, so ratio 0.05 gives splitRatio 0.95.
		if (1f - ratio != this._dayNight.splitRatio)
		{
			if (animated)
			{
				GoTweenConfig goTweenConfig = new GoTweenConfig();
				goTweenConfig.floatProp("splitRatio", 1f - ratio, false).onComplete(new Action<AbstractGoTween>(this.HandleSplitRatioAnimDone)).setEaseType(GoEaseType.ExpoOut);
				this._splitRatioAnim = Go.to(this._dayNight, 0.33f, goTweenConfig);
			}
			else
			{
				this._dayNight.splitRatio = 1f - ratio;
			}
		}
	}
}
