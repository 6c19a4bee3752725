/*
 * Draws the framed background behind the grid, 60 units larger than the grid in each direction,
 * and owns two diamond badges: one for day and night progress and one for the kill count. The
 * caller pushes game state in through Day/Night, SetDayNight, SetKills and Warning, and calls
 * Layout to put the badges on opposite edges. Tap reads the session data and the last stored
 * warning level to open an explanatory popup over whichever badge was touched.
 */
using UnityEngine;

public class GridBg : FSizedContainer
{
	protected Grid _grid;

	protected FSliceSprite _bg;

	protected GridBgLosangeKills _losangeKills;

	protected GridBgLosangeDayNight _losangeDayNight;

	protected bool currentPeace;

	/// <summary>
	/// Starts at int.MinValue, so the first Warning call with any other level takes the change
	/// branch and starts or stops the alarm loop.
	/// </summary>
	protected int currentWarningLevel = -2147483648;

	/// <summary>
	/// Starts at float.MinValue for the same reason; it is only compared with the incoming ratio to
	/// detect changes.
	/// </summary>
	protected float currentWarningRatio = -3.40282347E+38f;

	public static float LOSANGE_OFFSET = 1.25f;

	/// <summary>
	/// Returns the kills badge width, while GetLosangesSize returns the day/night badge width.
	/// </summary>
	public float losangeAdditionalSize
	{
		get
		{
			return this._losangeKills.width;
		}
	}

	public GridBg(Grid grid)
	{
		// Adds 60 to each dimension, which is a 30-unit margin on every side of the grid.
		this._width = grid.width + 60f;
		this._height = grid.height + 60f;
		this._grid = grid;
		this._bg = new FSliceSprite("grid_bg_night", this._width, this._height, 32f, 32f, 32f, 32f);
		base.AddChild(this._bg);
		this._losangeDayNight = new GridBgLosangeDayNight(this);
		this._losangeKills = new GridBgLosangeKills(this);
		base.AddChild(this._losangeDayNight);
		base.AddChild(this._losangeKills);
	}

	public void Tap(FTouch touch)
	{
		if (this._losangeDayNight.Hit(touch))
		{
			// A negative countdown means daytime. At night the countdown is shown plus one, so 0
			// shows "Last turn" and 3 shows "4 turns".
			if (GenericProgressData.Instance.currentGameSession.dayCountdown < 0)
			{
				ContextualPopupManager.Instance.Show("<style text-scale='" + 1.25f + "'>Day</style><br/><style>The sun sets when the grid is full.</style>", 300f, this._losangeDayNight.LocalToGlobal(Vector2.zero), null, this._losangeDayNight, true, 25f, null, 0f, 0f, 0.2f);
			}
			else
			{
				int num = GenericProgressData.Instance.currentGameSession.dayCountdown + 1;
				ContextualPopupManager.Instance.Show("<style text-scale='" + 1.25f + string.Concat(new object[]
				{
					"'>Night</style><br/><style>",
					(num != 1) ? (num + " turns") : "Last turn",
					" before the sun rises.</style>"
				}), 300f, this._losangeDayNight.LocalToGlobal(Vector2.zero), null, this._losangeDayNight, true, 25f, null, 0f, 0f, 0.2f);
			}
		}
		else if (this._losangeKills.Hit(touch))
		{
			int kills = GenericProgressData.Instance.currentGameSession.kills;
			int maxKills = GenericProgressData.Instance.maxKills;
			string text;
			// A tie counts as the best score, so equal current and max kills show the second
			// message.
			if (maxKills > kills)
			{
				text = "Your best score is " + maxKills + ".";
			}
			else
			{
				text = "This is your best score.";
			}
			string text2 = string.Empty;
			// This reads the level stored by Warning; any level other than 1, 2 or 3 adds no enemy
			// line.
			if (this.currentWarningLevel == 1)
			{
				text2 = "<br/>Enemy around.";
			}
			else if (this.currentWarningLevel == 2)
			{
				text2 = "<br/>Powerful enemy around.";
			}
			else if (this.currentWarningLevel == 3)
			{
				text2 = "<br/>Very powerful enemy around.";
			}
			ContextualPopupManager.Instance.Show("<style text-scale='" + 1.25f + string.Concat(new object[]
			{
				"'>",
				kills,
				" kill",
				(kills != 1) ? "s" : string.Empty,
				"</style><br/><style>",
				text,
				text2,
				"</style>"
			}), 300f, this._losangeKills.LocalToGlobal(Vector2.zero), null, this._losangeKills, true, 25f, null, 0f, 0f, 0.2f);
		}
	}

	public void Night()
	{
		this._bg.SetElementByName("grid_bg_night");
		this._losangeDayNight.Night();
		this._losangeKills.Night();
	}

	public void Day()
	{
		this._bg.SetElementByName("grid_bg_day");
		this._losangeDayNight.Day();
		this._losangeKills.Day();
	}

	/// <summary>
	/// Returns true only when the level or the peace flag changed. A change in ratio alone updates
	/// the badges and the pitch but returns false.
	/// </summary>
	public bool Warning(int lvl, bool peace, float ratio)
	{
		bool result = false;
		if (lvl != this.currentWarningLevel)
		{
			this.currentWarningLevel = lvl;
			this.currentWarningRatio = ratio;
			this._losangeDayNight.Warning(lvl, ratio);
			this._losangeKills.Warning(lvl, ratio);
			// At zero or below, the looping alarm stops with a 0.75 fade. Above zero it plays at
			// 0.95 volume outside peace and 0.3 in peace.
			if (this.currentWarningLevel <= 0)
			{
				FSoundManager.StopSound("warningloop0", 0.75f);
			}
			else
			{
				FSoundManager.PlaySound("warningloop0", (!peace) ? 0.95f : 0.3f, true, true);
				// Pitch rises with ratio: for example, ratio 2 gives 1 + 2 × 0.015 = 1.03.
				FSoundManager.ChangeDedicatedSourcePitch("warningloop0", 1f + ratio * 0.015f);
			}
			this.currentPeace = peace;
			result = true;
		}
		else if (ratio != this.currentWarningRatio)
		{
			this.currentWarningRatio = ratio;
			this._losangeDayNight.Warning(lvl, ratio);
			this._losangeKills.Warning(lvl, ratio);
			FSoundManager.ChangeDedicatedSourcePitch("warningloop0", 1f + ratio * 0.015f);
		}
		// After a level change currentPeace already matches, so this branch then does nothing.
		// With an unchanged level, a peace flip only refades a loop that is playing.
		if (peace != this.currentPeace)
		{
			if (this.currentWarningLevel > 0)
			{
				FSoundManager.FadeToSound("warningloop0", (!peace) ? 0.95f : 0.3f, 0.75f);
			}
			this.currentPeace = peace;
			result = true;
		}
		return result;
	}

	public void Layout()
	{
		// Portrait places day/night at +height/2 and kills at -height/2. Landscape places
		// day/night at -width/2 and kills at +width/2. Each badge is pulled 1.25 inward.
		if (Main.instance.IsPortrait())
		{
			this._losangeDayNight.x = 0f;
			this._losangeKills.x = 0f;
			this._losangeDayNight.y = this._height * 0.5f - GridBg.LOSANGE_OFFSET;
			this._losangeKills.y = -this._height * 0.5f + GridBg.LOSANGE_OFFSET;
		}
		else
		{
			this._losangeDayNight.y = 0f;
			this._losangeKills.y = 0f;
			this._losangeDayNight.x = -this._width * 0.5f + GridBg.LOSANGE_OFFSET;
			this._losangeKills.x = this._width * 0.5f - GridBg.LOSANGE_OFFSET;
		}
	}

	public void SetDayNight(bool day, float ratio, bool animated = true)
	{
		this._losangeDayNight.SetDayNight(day, ratio, animated);
	}

	public void SetKills(int k)
	{
		this._losangeKills.SetKills(k);
	}

	public float GetLosangesSize()
	{
		return this._losangeDayNight.width;
	}

	public Vector2 GetLightSourceGlobalPos()
	{
		return this._losangeDayNight.LocalToGlobal(Vector2.zero);
	}

	public Vector2 GetScoreGlobalPos()
	{
		return this._losangeKills.LocalToGlobal(Vector2.zero);
	}

	public FNode GetKillNode()
	{
		return this._losangeKills;
	}

	public FNode GetDayNightNode()
	{
		return this._losangeDayNight;
	}
}
