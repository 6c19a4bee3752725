/*
 * Blends through a looping list of colours by a progress value wrapped into [0, 1). The
 * constructor needs at least one colour, because it reads the first.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ColorPath
{
	protected float _progress;
	protected Color[] _colors;
	protected Color _color;

	public ColorPath(params Color[] colors)
	{
		_colors = colors;
		_color = colors[0];
	}

	public virtual Color color { get { return _color; } }

	public Color SetProgress(float progress)
	{
		this.progress = progress;
		// Each colour owns 1/n of the range and blends toward the next, the last toward the first.
		// With 4 colours, progress 0.8 gives 3.2, so the result is 20% of the way from colour 3
		// toward colour 0.
		var cId = (int)(_progress * _colors.Length);
		var nId = cId + 1;
		if (nId == _colors.Length) {
			nId = 0;
		}
		var delta = _progress * _colors.Length - cId;
		_color = ColorUtils.InterpolateRGBAColor (_colors [cId], _colors [nId], delta);
		return _color;
	}

	public virtual float progress
	{
		get { return _progress; }
		set
		{
			var tmp = value - (float)Math.Floor(value);
			if (_progress != tmp)
			{
				_progress = tmp;
			}
		}
	}
}
