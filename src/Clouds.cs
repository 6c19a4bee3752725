/*
 * Manages a fixed set of cloud sprites. They slide in from the sides to random resting spots, bob
 * there, and slide back out, tinted by a looping day colour. In picks mostly non-overlapping spots
 * in the upper half of a w by h area centred on the origin, within the size last given to Resize
 * (zero before the first call). It parks each cloud just off the nearer side and tweens it in. Out
 * tweens the clouds back off and hides them when done. Whether _cloudAnims still holds tweens
 * tells In whether to reuse positions or pick new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Clouds : FContainer
{
	protected int _count;
	protected float _w;
	protected float _h;

	protected List<Cloud> _clouds;
	protected List<GoTween> _cloudAnims;
	protected List<Vector2> _cloudPositions;
	protected bool _in;

	protected float _dayProgress;
    /// <summary>
    /// Four tints the day cycles through, wrapping from the last back to the first.
    /// </summary>
    protected ColorPath _colorPath = new ColorPath(new Color[] { new Color(1, 200 / 255.0f, 170 / 255.0f), new Color(1, 1, 1), new Color(200 / 255.0f, 170 / 255.0f, 150 / 255.0f), new Color(80 / 255.0f, 80 / 255.0f, 80 / 255.0f) });

	public Clouds(int count)
	{
		_count = count;
		_clouds = new List<Cloud> ();
		for (int i = 0; i < _count; i++)
		{
			// Element names cycle through nuage1 to nuage4.
			var cloud = new Cloud ("nuages/nuage" + (1 + (i % 4)));
			_clouds.Add (cloud);
			AddChild (cloud);
		}
	}

	/// <summary>
	/// Cancelling first makes In treat the clouds as idle, so a resize always picks fresh positions
	/// for the new size. The clouds slide in again only if they were in; otherwise they are parked
	/// off screen but visible.
	/// </summary>
	public void Resize(float w, float h)
	{
		_w = w;
		_h = h;
		CancelAnims ();
		In (_in);
	}

	/// <summary>
	/// Returns whether tweens were still tracked. _cloudAnims is null after any cancel, including
	/// the one in HandleCloudOut.
	/// </summary>
	protected bool CancelAnims()
	{
		if (_cloudAnims != null) {
			foreach (var anim in _cloudAnims) {
				anim.destroy ();
			}
			_cloudAnims.Clear ();
			_cloudAnims = null;
			return true;
		}
		return false;
	}

	public void In ()
	{
		In (true);
	}

	/// <summary>
	/// If tweens were still live, as during an In or Out, the stored positions are reused and the
	/// clouds slide from where they are with no delay. Otherwise new positions are picked and the
	/// slide-in starts after one second.
	/// </summary>
	protected void In (bool go)
	{
		_in = go;
		Show (true);
		var isAnim = CancelAnims ();
		_cloudAnims = new List<GoTween> ();
		if (!isAnim) {
			if (_cloudPositions != null) {
				_cloudPositions.Clear ();
			} else {
				_cloudPositions = new List<Vector2> ();
			}
			// An overlapping cloud is retried at the same index. retry counts down from 10, so a
			// cloud gets up to 9 retries before its overlapping spot is kept and the budget resets
			// for the next cloud.
			int retry = 10;
			for (int i = 0; i < _count; i++)
			{
				var cloud = _clouds [i];
				cloud.x = RXRandom.Range (-_w * 0.5f, _w * 0.5f);
				cloud.y = RXRandom.Range (0, _h * 0.5f);
				var collided = false;
				// textureRect is in the sprite's local space, so offsetting it by the position
				// gives the area the cloud covers.
				var cRect = cloud.textureRect;
				cRect.x += cloud.x;
				cRect.y += cloud.y;
				for (int j = 0; j < i; j++)
				{
					var otherCloud = _clouds [j];
					var otherRect = otherCloud.textureRect;
					otherRect.x += otherCloud.x;
					otherRect.y += otherCloud.y;
					if (cRect.CheckIntersect (otherRect))
					{
						collided = true;
						break;
					}
				}
				if (collided)
				{
					retry -= 1;
					if (retry > 0){
						i -= 1;
					}
					else
					{
						retry = 10;
					}
				}
				else
				{
					retry = 10;
				}
			}
			for (int i = 0; i < _count; i++)
			{
				var cloud = _clouds [i];
				_cloudPositions.Add (new Vector2 (cloud.x, cloud.y));
				// Parks the cloud off the nearer side, with its centre half its width beyond the
				// edge. For example, w 800 and a 200-wide cloud give x = -500, so its right edge
				// sits at -400.
				if (cloud.x < 0) {
					cloud.x = (-_w - cloud.textureRect.width) * 0.5f;
				} else {
					cloud.x = (_w + cloud.textureRect.width) * 0.5f;
				}
			}
		}
		if (go) {
			for (int i = 0; i < _count; i++) {
				var cloud = _clouds [i];
				var pos = _cloudPositions [i];
				// Back to the rest height, so a cloud caught mid-bob does not bob lower each time.
				cloud.y = pos.y;
				GoTweenConfig conf = new GoTweenConfig ()
					.floatProp ("x", pos.x);
				conf.setEaseType (GoEaseType.ExpoOut);
				if (!isAnim) {
					conf.setDelay(1.0f);
				}
				_cloudAnims.Add(Go.to (cloud, 1.2f, conf));
				cloud.Anim (true);
			}
		}
	}

	/// <summary>
	/// Reads _cloudPositions, so In or Resize must have run first. Every tween lasts 1.2 s with no
	/// delay, so the first cloud's completion stands for all of them and hides the whole set.
	/// </summary>
	public void Out()
	{
		_in = false;
		CancelAnims ();
		_cloudAnims = new List<GoTween> ();
		for (int i = 0; i < _count; i++) {
			var cloud = _clouds [i];
			GoTweenConfig conf;
			if (cloud.x < 0) {
				conf = new GoTweenConfig ().floatProp ("x", (-_w - cloud.textureRect.width) * 0.5f);
			} else {
				conf = new GoTweenConfig ().floatProp ("x", (_w + cloud.textureRect.width) * 0.5f);
			}
			if (i == 0) {
				conf = conf.onComplete (HandleCloudOut);
			}
			conf.setEaseType (GoEaseType.ExpoIn);
			_cloudAnims.Add (Go.to (cloud, 1.2f, conf));
			cloud.y = _cloudPositions [i].y;
			cloud.Anim (true);
		}
	}

	protected void UpdateColors()
	{
		var color = _colorPath.SetProgress (_dayProgress);
		SetColor (color);
	}

	protected void SetColor(Color color)
	{
		foreach (var cloud in _clouds) {
			cloud.color = color;
		}
	}

	/// <summary>
	/// Wraps the value to its fractional part, so 1.25 becomes 0.25 and -0.25 becomes 0.75. Colours
	/// are recomputed only when the wrapped value changes.
	/// </summary>
	public virtual float dayProgress
	{
		get { return _dayProgress; }
		set
		{
			var tmp = value - (float)Math.Floor(value);
			if (_dayProgress != tmp)
			{
				_dayProgress = tmp;
				UpdateColors();
			}
		}
	}

	/// <summary>
	/// Showing also reapplies the day colour.
	/// </summary>
	public void Show(bool b)
	{
		foreach (var cloud in _clouds) {
			cloud.isVisible = b;
		}
		if (b) {
			UpdateColors ();
		}
	}

	public void HandleCloudOut(AbstractGoTween tween)
	{
		CancelAnims ();
		Show (false);
	}

	protected void scroll(float addX)
	{
		
	}

	protected void Layout()
	{
	}

	public void Update()
	{
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
	}

	public override void HandleRemovedFromStage()
	{
		CancelAnims();
		base.HandleRemovedFromStage();
	}

	protected void HandleUpdate()
	{
	}
}
