/*
 * Builds a ring of FSunRay children spread evenly around the container. Each ray has its width,
 * length and colour randomly varied around shared base values. SetLength and SetColor store new
 * base values and push a freshly varied value to every ray, each with its own randomised tween
 * duration.
 */
using UnityEngine;
using System.Collections.Generic;

public class FSunRaysBouquet : FContainer
{
	protected int _raysCount;
	protected float _baseRadius;
	protected float _baseWidth;
	protected float _length;
	protected Color _color;
	protected float _baseRadiusVariance;
	protected float _baseWidthVariance;
	protected float _lengthVariance;
	protected Color _colorVariance;
	protected List<FSunRay> _rays;

	public FSunRaysBouquet(int raysCount, float baseRadius, float baseWidth, float baseWidthVariance, float length, float lengthVariance, Color color, Color colorVariance)
	{
		_raysCount = raysCount;
		_baseRadius = baseRadius;
		_baseWidth = baseWidth;
		_length = length;
		_color = color;
		_baseRadiusVariance = baseRadiusVariance;
		_baseWidthVariance = baseWidthVariance;
		_lengthVariance = lengthVariance;
		_colorVariance = colorVariance;
		Initialize();
	}
	
	protected void Initialize()
	{
		_rays = new List<FSunRay>();
		// Rays are spaced evenly; for example, 8 rays give 45 degrees per step. With 0 rays the
		// loop never runs.
		float angleStep = 360f / _raysCount;
		for (int i=0 ; i<_raysCount ; i++)
		{
			// Every ray keeps the exact base radius, and only width, length and colour are
			// randomised. Each colour channel is clamped to 0..1 after its offset.
			FSunRay ray = new FSunRay(
				_baseRadius, 
				_baseWidth + RXRandom.Range(-_baseWidthVariance, _baseWidthVariance), 
				_length + RXRandom.Range(-_lengthVariance, _lengthVariance),
				new Color(
					Mathf.Clamp(_color.r + RXRandom.Range(-_colorVariance.r, _colorVariance.r), 0, 1),
					Mathf.Clamp(_color.g + RXRandom.Range(-_colorVariance.g, _colorVariance.g), 0, 1),
					Mathf.Clamp(_color.b + RXRandom.Range(-_colorVariance.b, _colorVariance.b), 0, 1),
					Mathf.Clamp(_color.a + RXRandom.Range(-_colorVariance.a, _colorVariance.a), 0, 1)
				));
			this.AddChild(ray);
			ray.rotation = i * angleStep;
			_rays.Add(ray);
		}
	}
	
	public void SetLength(float length, float lengthVariance, float duration, float durationVariation)
	{
		_length = length;
		_lengthVariance = lengthVariance;
		// Indexes _rays up to _raysCount, which matches the number of rays Initialize added.
		for (int i=0 ; i<_raysCount ; i++)
		{
			FSunRay ray = _rays[i];
			// A duration variance larger than the duration can give a ray a zero or negative
			// duration, and FSunRay then applies that ray's change at once.
			ray.SetLength( _length + RXRandom.Range(-_lengthVariance, _lengthVariance), duration + RXRandom.Range(-durationVariation, durationVariation));
		}
	}
	
	public void SetColor(Color color, Color colorVariance, float duration, float durationVariation)
	{
		_color = color;
		_colorVariance = colorVariance;
		for (int i=0 ; i<_raysCount ; i++)
		{
			FSunRay ray = _rays[i];
			// Colour offsets are redrawn per ray on every call, so repeating the same base colour
			// still gives each ray a new shade.
			ray.SetColor(new Color(
					Mathf.Clamp(_color.r + RXRandom.Range(-_colorVariance.r, _colorVariance.r), 0, 1),
					Mathf.Clamp(_color.g + RXRandom.Range(-_colorVariance.g, _colorVariance.g), 0, 1),
					Mathf.Clamp(_color.b + RXRandom.Range(-_colorVariance.b, _colorVariance.b), 0, 1),
					Mathf.Clamp(_color.a + RXRandom.Range(-_colorVariance.a, _colorVariance.a), 0, 1)
				), duration + RXRandom.Range(-durationVariation, durationVariation));
		}
	}
	
	public float baseRadius { get { return _baseRadius; } }
	public float baseWidth { get { return _baseWidth; } }
	public float lenght { get { return _length; } }
	public Color color { get { return _color; } }
	public float baseRadiusVariance { get { return _baseRadiusVariance; } }
	public float baseWidthVariance { get { return _baseWidthVariance; } }
	public float lenghtVariance { get { return _lengthVariance; } }
	public Color colorVariance { get { return _colorVariance; } }
}
