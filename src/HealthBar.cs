using UnityEngine;

/// <summary>
/// A horizontal life bar centred on its position: a dark frame of width x height plus the borders,
/// and a fill from the left edge whose length is the percentage (0 to 1) of the width. The fill
/// goes from green to red as it empties.
/// </summary>
public class HealthBar : FContainer
{
	public static Color FRAME_COLOR = new Color(0f, 0f, 0f, 0.6f);
	public static Color FULL_COLOR = new Color(0.3f, 0.9f, 0.2f);
	public static Color EMPTY_COLOR = new Color(0.9f, 0.1f, 0.1f);

	protected FSprite _frame;
	protected FSprite _fill;
	protected float _width;
	protected float _percentage = -1f;

	public HealthBar(float borderX, float borderY, float width, float height, float percentage)
	{
		_width = width;

		_frame = new FSprite("Futile_White");
		_frame.color = FRAME_COLOR;
		_frame.scaleX = (width + borderX * 2f) / _frame.textureRect.width;
		_frame.scaleY = (height + borderY * 2f) / _frame.textureRect.height;
		AddChild(_frame);

		_fill = new FSprite("Futile_White");
		_fill.anchorX = 0f;
		_fill.x = -width * 0.5f;
		_fill.scaleY = height / _fill.textureRect.height;
		AddChild(_fill);

		this.percentage = percentage;
	}

	/// <summary>
	/// Filled part, clamped to [0, 1]; NaN counts as 0.
	/// </summary>
	public float percentage
	{
		get { return _percentage; }
		set
		{
			float p = float.IsNaN(value) ? 0f : Mathf.Clamp01(value);
			if (p != _percentage)
			{
				_percentage = p;
				_fill.scaleX = _width * p / _fill.textureRect.width;
				_fill.isVisible = p > 0f;
				_fill.color = Color.Lerp(EMPTY_COLOR, FULL_COLOR, p);
			}
		}
	}
}
