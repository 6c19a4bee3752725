/*
 * Draws one light ray as a triangle inside a container, so rotating the container aims the ray.
 * Each setter stores new values and calls Update, which either applies them at once or tweens only
 * the values that changed.
 */
using UnityEngine;

public class FSunRay : FContainer
{
	protected float _baseRadius;
	protected float _baseWidth;
	protected float _length;
	protected Color _color;
	protected WTPolygonSprite _polygon;
	
	public FSunRay(float baseRadius, float baseWidth, float length, Color color)
	{
		_baseRadius = baseRadius;
		_baseWidth = baseWidth;
		_length = length;
		_color = color;
		Initialize();
		this.Update(-1);
	}
	
	protected void Initialize()
	{
		// Unit triangle with its base on the y axis from -0.5 to 0.5 and its tip at x 1. scaleY
		// becomes the width, scaleX the length, and x the distance from the centre.
		Vector2[] points = new Vector2[]
		{
			new Vector2(0,-0.5f),
			new Vector2(0,0.5f),
			new Vector2(1,0)
		};
		_polygon = new WTPolygonSprite(new WTPolygonData(points));
		this.AddChild(_polygon);
	}
	
	protected void Update(float duration)
	{
		// A zero or negative duration, such as the constructor's -1, sets values at once instead
		// of tweening.
		if (duration<=0)
		{
			_polygon.x = _baseRadius;
			_polygon.scaleY = this.baseWidth;
			_polygon.scaleX = _length;
			_polygon.color = color;
		} else
		{
			GoTweenConfig tweenConfig = new GoTweenConfig();
			if (_polygon.x!=_baseRadius) tweenConfig.floatProp("x",_baseRadius);
			if (_polygon.scaleX!=_length) tweenConfig.floatProp("scaleX",_length);
			if (_polygon.scaleY!=this.baseWidth) tweenConfig.floatProp("scaleY",this.baseWidth);
			if (!_polygon.color.Equals(color)) tweenConfig.colorProp("color", color);
			tweenConfig.easeType = GoEaseType.ExpoOut;
			Go.to(_polygon, duration, tweenConfig);
		}
	}
	
	public void SetBaseRadiusWidthAndLength(float baseRadius, float baseWidth, float length, float duration)
	{
		_baseRadius = baseRadius;
		_baseWidth = baseWidth;
		_length = length;
		Update(duration);
	}
	
	public void SetLength(float length, float duration)
	{
		_length = length;
		Update(duration);
	}
	
	public void SetColor(Color color, float duration)
	{
		_color = color;
		Update(duration);
	}
	
	public float baseRadius { get { return _baseRadius; } }
	public float baseWidth { get { return _baseWidth; } }
	public float lenght { get { return _length; } }
	public Color color { get { return _color; } }
}
