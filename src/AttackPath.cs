/*
 * Animates an effect along a list of points. While on stage, HandleUpdate moves a cursor one fixed
 * step per frame along the current segment. It feeds that position to a motion-streak sprite, a
 * particle callback, or both, depending on the streak type passed to the constructor. The static
 * factories build the point lists, some around the origin and some at tiles' global attack
 * positions. When the cursor reaches the last point, the end callback runs once; the path then
 * keeps pushing that point for a countdown of frames before removing itself from its container.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AttackPath : FContainer
{
	/// <summary>
	/// Stays null for the particle-only types, which then draw nothing themselves.
	/// </summary>
	protected FMotionStreakSprite _draw;
	protected Action<Vector2> _particlesAction;
	/// <summary>
	/// Held by reference to the caller's list and walked in order.
	/// </summary>
	protected List<Vector2> _points;
	/// <summary>
	/// Frames left after the cursor reaches the last point; the path removes itself once this drops
	/// to zero or below.
	/// </summary>
	protected int _countdown;
	/// <summary>
	/// Waypoint the current segment starts from: -1 before the first update, Count once the walk
	/// has ended.
	/// </summary>
	protected int _index;
	/// <summary>
	/// Steps taken inside the current segment, from 0 to _split - 1. Starting it at _split makes
	/// the first update jump straight to the first waypoint.
	/// </summary>
	protected int _innerIndex;
	protected Vector2 _cursor;
	/// <summary>
	/// Per-frame step, one _split-th of the current segment.
	/// </summary>
	protected Vector2 _inc;
	protected int _split;
	protected Action<object> _endAction;
	protected object _endActionObject;
	/// <summary>
	/// Read only by BloodParticles.
	/// </summary>
	protected Vector2 _dir;

	/// <summary>
	/// The shorter constructors fill in White, no end action, alpha 1 and a zero direction.
	/// </summary>
	public AttackPath(List<Vector2> points, int split) : this(points, split, AttackMotionStreakType.White) {}

	public AttackPath(List<Vector2> points, int split, AttackMotionStreakType type) : this(points, split, type, null, null) {}

	public AttackPath(List<Vector2> points, int split, AttackMotionStreakType type, Action<object> endAction, object endActionObject, float alphaBase = 1f) : this(points, split, type, endAction, endActionObject, alphaBase, Vector2.zero)
	{
	}

	/// <summary>
	/// alphaBase scales every alpha curve. Each lambda multiplies by sin(x·π), so width and alpha
	/// are zero where x is 0 or 1 and peak at 0.5. The x*x*x forms move that peak to where x³ =
	/// 0.5, about x = 0.79.
	/// </summary>
	public AttackPath(List<Vector2> points, int split, AttackMotionStreakType type, Action<object> endAction, object endActionObject, float alphaBase, Vector2 dir)
	{
		_endAction = endAction;
		_endActionObject = endActionObject;
		_points = points;
		_index = -1;
		_split = split;
		_innerIndex = _split;
		// The 15 stays only for a type that matches none of the branches below; such a type also
		// leaves _draw and _particlesAction null.
		_countdown = 15;
		_dir = dir;
		if (type == AttackMotionStreakType.White || type == AttackMotionStreakType.WhiteParticles)
		{
			_draw = new FMotionStreakSprite(
					"Futile_White",
					10,
					x => 8.0f * Mathf.Sin((1.0f * x) * Mathf.PI),
					x => new Color(1.0f, 1.0f, 1.0f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI))
				);
			// Frames the streak keeps getting the final point after arrival. Arrows use 3, and the
			// particle-only types use 0, so those remove themselves two frames after arrival.
			_countdown = 11;
			if (type == AttackMotionStreakType.WhiteParticles)
			{
				_particlesAction = DustParticles;
			}
		}
		else if (type == AttackMotionStreakType.Fire)
		{
			// The bordered sprite takes two width and colour pairs: Fire pairs yellow with red,
			// Boom white with yellow, Black black with half-alpha yellow.
			_draw = new FMotionStreakWithBorderSprite(
					"Futile_White",
					10,
					x => 15.0f * Mathf.Sin((1.0f * x * x * x) * Mathf.PI),
					x => new Color(1.0f, 1.0f, 0.0f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI)),
					x => 10.0f * Mathf.Sin((1.0f * x) * Mathf.PI),
					x => new Color(1.0f, 0.0f, 0.0f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI))
				);
			_countdown = 11;
		}
		else if (type == AttackMotionStreakType.Boom)
		{
			_draw = new FMotionStreakWithBorderSprite(
					"Futile_White",
					10,
					x => 20.0f * Mathf.Sin((1.0f * x * x * x) * Mathf.PI),
					x => new Color(1.0f, 1.0f, 1.0f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI)),
					x => 10.0f * Mathf.Sin((1.0f * x) * Mathf.PI),
					x => new Color(1.0f, 1.0f, 0.0f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI))
				);
			_countdown = 11;
		}
		else if (type == AttackMotionStreakType.Poison)
		{
			_draw = new FMotionStreakSprite(
					"Futile_White",
					10,
					x => 8.0f * Mathf.Sin((1.0f * x) * Mathf.PI),
					x => new Color(0.15f, 1.0f, 0.25f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI))
				);
			_countdown = 11;
		}
		else if (type == AttackMotionStreakType.Heal)
		{
			_draw = new FMotionStreakSprite(
					"Futile_White",
					10,
					x => 8.0f * Mathf.Sin((1.0f * x) * Mathf.PI),
					x => new Color(0.4f, 0.5f, 1.0f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI))
				);
			_particlesAction = HealParticles;
			_countdown = 11;
		}
		else if (type == AttackMotionStreakType.Black || type == AttackMotionStreakType.BlackParticles)
		{
			_draw = new FMotionStreakWithBorderSprite(
					"Futile_White",
					10,
					x => 14.0f * Mathf.Sin((1.0f * x * x * x) * Mathf.PI),
					x => new Color(0.0f, 0.0f, 0.0f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI)),
					x => 3.0f * Mathf.Sin((1.0f * x) * Mathf.PI),
					x => new Color(1.0f, 1.0f, 0.0f, (alphaBase * 0.5f) * Mathf.Sin((1.0f * x) * Mathf.PI))
				);
			_countdown = 11;
			if (type == AttackMotionStreakType.BlackParticles)
			{
				_particlesAction = DustParticles;
			}
		}
		else if (type == AttackMotionStreakType.Arrow)
		{
			// Arrows pass 2 instead of 10 and use thin widths of 2.5 and 3.
			_draw = new FMotionStreakWithBorderSprite(
					"Futile_White",
					2,
					x => 2.5f * Mathf.Sin((1.0f * x * x * x) * Mathf.PI),
					x => new Color(0.2f, 0.2f, 0.2f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI)),
					x => 3.0f * Mathf.Sin((1.0f * x) * Mathf.PI),
					x => new Color(0.75f, 0.75f, 1.0f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI))
				);
			_countdown = 3;
		}
		else if (type == AttackMotionStreakType.RedArrow)
		{
			_draw = new FMotionStreakWithBorderSprite(
					"Futile_White",
					2,
					x => 2.5f * Mathf.Sin((1.0f * x * x * x) * Mathf.PI),
					x => new Color(1.0f, 0.8f, 0.8f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI)),
					x => 3.0f * Mathf.Sin((1.0f * x) * Mathf.PI),
					x => new Color(1.0f, 0.1f, 0.1f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI))
				);
			_countdown = 3;
		}
		else if (type == AttackMotionStreakType.Red)
		{
			_draw = new FMotionStreakSprite(
					"Futile_White",
					10,
					x => 12.0f * Mathf.Sin((1.0f * x) * Mathf.PI),
					x => new Color(1.0f, 0.1f, 0.1f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI))
				);
			_countdown = 11;
		}
		else if (type == AttackMotionStreakType.RedParticles)
		{
			_draw = new FMotionStreakSprite(
					"Futile_White",
					10,
					x => 12.0f * Mathf.Sin((1.0f * x) * Mathf.PI),
					x => new Color(1.0f, 0.1f, 0.1f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI))
				);
			_countdown = 11;
			_particlesAction = RedParticles;
		}
		else if (type == AttackMotionStreakType.PinkParticles)
		{
			_draw = new FMotionStreakSprite(
					"Futile_White",
					10,
					x => 12.0f * Mathf.Sin((1.0f * x) * Mathf.PI),
					x => new Color(1.0f, 0.66f, 1.0f, alphaBase * Mathf.Sin((1.0f * x) * Mathf.PI))
				);
			_countdown = 11;
			_particlesAction = PinkParticles;
		}
		else if (type == AttackMotionStreakType.PoisonParticles)
		{
			// No sprite here; the effect is only particles emitted at each cursor position.
			_particlesAction = PoisonParticles;
			_countdown = 0;
		}
		else if (type == AttackMotionStreakType.BloodParticles)
		{
			_particlesAction = BloodParticles;
			_countdown = 0;
		}
		else if (type == AttackMotionStreakType.FireParticles)
		{
			_particlesAction = FireParticles;
			_countdown = 0;
		}
		if (_draw != null)
		{
			AddChild(_draw);
		}
	}

#region Factories	
	/// <summary>
	/// Ignores tile and builds points around the origin. Starting at (-radius, 0), it goes
	/// clockwise over the top, down the right, along the bottom and back up the left, with corners
	/// cut in at 0.6 × radius. The last point repeats the second, so the loop closes and runs one
	/// segment past its start. Its 14 points make 13 segments, so with split s the swing lasts 13s
	/// frames.
	/// </summary>
	public static List<Vector2> Swing(GridTile tile, float radius)
	{
		var result = new List<Vector2> ();
		var gPos = Vector2.zero;
		float angleFix = 0.6f;
		result.Add(new Vector2 (gPos.x - radius, gPos.y));
		result.Add(new Vector2 (gPos.x - radius, gPos.y + radius * angleFix));
		result.Add(new Vector2 (gPos.x - radius * angleFix, gPos.y + radius));
		result.Add(new Vector2 (gPos.x, gPos.y + radius));
		result.Add(new Vector2 (gPos.x + radius * angleFix, gPos.y + radius));
		result.Add(new Vector2 (gPos.x + radius, gPos.y + radius * angleFix));
		result.Add(new Vector2 (gPos.x + radius, gPos.y));
		result.Add(new Vector2 (gPos.x + radius, gPos.y - radius * angleFix));
		result.Add(new Vector2 (gPos.x + radius * angleFix, gPos.y - radius));
		result.Add(new Vector2 (gPos.x, gPos.y - radius));
		result.Add(new Vector2 (gPos.x - radius * angleFix, gPos.y - radius));
		result.Add(new Vector2 (gPos.x - radius, gPos.y - radius * angleFix));
		result.Add(new Vector2 (gPos.x - radius, gPos.y));
		result.Add(new Vector2 (gPos.x - radius, gPos.y + radius * angleFix));
		return result;
	}

	/// <summary>
	/// Makes six evenly spaced points from the source's attack position to the target's. The source
	/// is jittered by up to ±startPostVariance on each axis. For example, from (0,0) to (100,50)
	/// the steps are (20,10).
	/// </summary>
	public static List<Vector2> Heal(GridTile fromTile, GridTile tile, float startPostVariance = 0.0f)
	{
		var result = new List<Vector2> ();
		Vector2 toPos = tile.GetGlobalAttackPos ();
		Vector2 fromPos = fromTile.GetGlobalAttackPos ();
		fromPos.x += RXRandom.Range (-startPostVariance, startPostVariance);
		fromPos.y += RXRandom.Range (-startPostVariance, startPostVariance);
		Vector2 dif = toPos - fromPos;

		for (int i = 0; i <= 5; i++) {
			result.Add(fromPos + dif * (float)i / 5.0f);
		}
		return result;
	}

	/// <summary>
	/// Makes six points descending diagonally onto the tile, ending exactly on it. For i from 5
	/// down to 0 the offset is (-(radius + 5)·i, radius·i), so with radius 10 the path starts at
	/// (-75, +50) from the target and moves (15, -10) per point.
	/// </summary>
	public static List<Vector2> FireBall(GridTile tile, float radius)
	{
		var result = new List<Vector2> ();
		var gPos = tile.GetGlobalAttackPos ();
		for (int i = 5; i >= 0; i--)
		{
			result.Add (new Vector2(gPos.x - radius * i - i * 5, gPos.y + radius * i));
		}
		return result;
	}

	/// <summary>
	/// Bolts from fromTile when one is given. Otherwise it starts from the screen corner facing
	/// away from the target: a target with x &gt; 0 starts at the left edge, and one with y &gt; 0
	/// starts at the bottom edge.
	/// </summary>
	public static List<Vector2> Lightning(GridTile tile, GridTile fromTile = null)
	{
		var result = new List<Vector2> ();
		var gPos = tile.GetGlobalAttackPos ();
		var start = Vector2.zero;
		if (fromTile != null) {
			start = fromTile.GetGlobalAttackPos ();
		} else {
			if (gPos.x > 0) {
				start.x = -Futile.screen.halfWidth;
			} else {
				start.x = Futile.screen.halfWidth;
			}
			if (gPos.y > 0) {
				start.y = -Futile.screen.halfHeight;
			} else {
				start.y = Futile.screen.halfHeight;
			}
		}
		var dif = gPos - start;

		int r = 6;
		if (fromTile != null) {
			result.Add (start);
			// The segment count grows with distance: 6 × length ÷ the larger half-screen size,
			// truncated and at least 3. A bolt as long as that half size gets 6; one half as long
			// gets 3.
			r = (int)(6.0f * dif.magnitude / Mathf.Max (Futile.screen.halfWidth, Futile.screen.halfHeight));
			if (r < 3) {
				r = 3;
			}
		} else {
			// Without a source, the first point is start - dif, which lies the same distance again
			// beyond the corner.
			result.Add(start - dif);
		}
		var inc = dif * 1.0f / r;

		var pos = start;
		if (fromTile != null) {
			for (int i = 0; i < r; i++) {
				// Jitter shrinks linearly: point i gets a random offset scaled by 5 × (r - 1 - i).
				// The first point can stray furthest, and the last one before gPos gets none.
				pos = start + (float)i * inc + RXRandom.Vector2Normalized () * 5.0f * (r - 1 - i);
				result.Add(pos);
			}
		} else {
			for (int i = 0; i < r; i++) {
				pos = start + (float)i * inc + RXRandom.Vector2Normalized () * 20.0f * (r - 1 - i);
				result.Add(pos);
			}
		}
		result.Add(gPos);
		return result;
	}

    /// <summary>
    /// Builds a spiral outward from center with a random start angle. Each of the 17 points turns a
    /// further 3π/15 = 36°, in a direction chosen at random, while the distance grows by radius/17.
    /// It runs from the center to 16/17 of radius, about 1.6 turns in all.
    /// </summary>
    public static List<Vector2> Poison(Vector2 center, float radius)
    {
		List<Vector2> result = new List<Vector2>();
        int divider = 17;
        float angle = Mathf.PI * 2 * RXRandom.Float();
        float angleInc = Mathf.PI * 3 / (float)(divider - 2) * (RXRandom.Float() <.5 ? -1 : 1);
        for (int i = 0; i < divider; i++)
        {
            float r = radius * i / (float)divider;
            result.Add(new Vector2(center.x + (float)(Math.Cos(angle) * r), center.y + (float)(Math.Sin(angle) * r)));
            angle += angleInc;
        }
        return result;
    }

	/// <summary>
	/// The midpoint splits the line into two segments, so with split s the walk takes 2s frames
	/// instead of s.
	/// </summary>
	public static List<Vector2> Line(Vector2 fromPos, Vector2 toPos)
	{
		return new List<Vector2> { fromPos, (fromPos + toPos) * 0.5f, toPos };
	}

	/// <summary>
	/// Starts at the tile's global attack position when globalPos is set, otherwise at the origin.
	/// </summary>
	public static List<Vector2> Line(GridTile tile, Vector2 inc, bool globalPos = false)
	{
		Vector2 center;
		if (globalPos)
		{
			center = tile.GetGlobalAttackPos();
		}
		else
		{
			center = Vector2.zero;
		}
		return LineFromAdd(center, inc);
	}

	public static List<Vector2> LineFromAdd(Vector2 center, Vector2 inc)
	{
		return new List<Vector2> { center, center + inc * 0.5f, center + inc };
	}
#endregion

	#region Particles
	/// <summary>
	/// Each handler is called every frame with the cursor, including countdown frames while the
	/// cursor rests on the last point.
	/// </summary>
	protected void PoisonParticles(Vector2 pos)
	{
		FxParticles.Poison(pos, 2, 3.0f);
	}

	protected void BloodParticles(Vector2 pos)
	{
		FxParticles.DustImpact(pos, _dir, 1, 5.0f, 3.0f);
	}

	protected void DustParticles(Vector2 pos)
	{
		FxParticles.Dust(pos, 5, 10.0f, 0.4f);
	}

	protected void FireParticles(Vector2 pos)
	{
		FxParticles.Fire(pos, 5, 20.0f, 0.25f);
	}
	
	/// <summary>
	/// Static colours shared by every path.
	/// </summary>
	static Color healColor = new Color(0.5f, 0.5f, 1.0f);
	static Color healColorVariance = new Color(0.5f, 0.5f, 0.5f);
	protected void HealParticles(Vector2 pos)
	{
		FxParticles.Stars (pos, 10, 30.0f, healColor, healColorVariance, 1.0f, false);
	}

	static Color redColor = new Color(1.0f, 0.3f, 0.3f);
	protected void RedParticles(Vector2 pos)
	{
		FxParticles.Poison (pos, 6, 30.0f, redColor, 0.35f);
	}

	static Color pinkColor = new Color(1.0f, 0.3f, 0.8f);
	protected void PinkParticles(Vector2 pos)
	{
		FxParticles.Poison (pos, 6, 30.0f, pinkColor, 0.35f);
	}
	#endregion

	/// <summary>
	/// The path advances only while subscribed; HandleRemovedFromStage unsubscribes, so
	/// RemoveFromContainer in HandleUpdate also stops further steps.
	/// </summary>
	public override void HandleAddedToStage()
	{
		Futile.instance.SignalUpdate += HandleUpdate;
		base.HandleAddedToStage();
	}

	public override void HandleRemovedFromStage()
	{
		Futile.instance.SignalUpdate -= HandleUpdate;
		base.HandleRemovedFromStage();
	}

	/// <summary>
	/// Clears the callback after invoking it, so it runs at most once even though every countdown
	/// frame calls this.
	/// </summary>
	protected void CallEndAction()
	{
		if (_endAction != null) {
			_endAction (_endActionObject);
			_endActionObject = null;
			_endAction = null;
		}
	}

	/// <summary>
	/// Runs one step per frame. The first branch starts a segment: it resets _innerIndex, advances
	/// _index, snaps the cursor to that waypoint and computes the step toward the next one. With
	/// split 4 and points A, B, the frames show A, A+d/4, A+2d/4, A+3d/4, then B; the end action
	/// runs on the next frame with the cursor still at B.
	/// </summary>
	protected void HandleUpdate()
	{
		if (_index < _points.Count) {
			if (_innerIndex >= _split - 1) {
				_innerIndex = 0;
				_index++;
				if (_index < _points.Count) {
					_cursor = _points [_index];
					// At the last waypoint, _inc keeps the previous segment's value, which is not
					// used again.
					if (_index + 1 < _points.Count) {
						var next = _points [_index + 1];
						_inc = (next - _cursor) / _split;
					}
				}
			} else if (_index == _points.Count - 1) {
				_index++;
				_countdown--;
				CallEndAction();
			} else {
				_cursor += _inc;
				_innerIndex++;
			}
		} else {
			// After the walk, the cursor stays on the last point while the countdown runs.
			_countdown--;
			if (_countdown <= 0) {
				RemoveFromContainer ();
			}
			CallEndAction();
		}
		// Pushed every frame, even when the cursor has not moved, so the streak keeps receiving
		// positions during the countdown.
		if (_draw != null) {
			_draw.PushPosition (_cursor);
		}
		if (_particlesAction != null) {
			_particlesAction (_cursor);
		}
	}
}
