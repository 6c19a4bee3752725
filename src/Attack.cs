/*
 * Draws a short-lived streak that sweeps across a circle, from a random point on its edge toward
 * the opposite point. While on stage it runs once per update: it records the cursor, eases it
 * toward the goal, and removes itself after 30 updates.
 */
using UnityEngine;

public class Attack : FContainer {
	protected FMotionStreakSprite	_draw;
	protected Vector2				_cursor;
	protected Vector2				_goal;
	protected int					_countDown;
	
	public Attack(Vector2 center, float radius) {
		Color	color = new Color(RXRandom.Range(0.8f, 1.0f), RXRandom.Range(0.8f, 1.0f), RXRandom.Range(0.8f, 1.0f), 1);
		_draw = new FMotionStreakSprite("Futile_White", 10, (float x) => 8.0f * Mathf.Sin(1.0f * x * Mathf.PI),
			(float x) => new Color(color.r, color.g, color.b, Mathf.Sin(1.0f * x * Mathf.PI))
		);
		AddChild(_draw);

		// get cursor position
		_cursor = new Vector2(0.0f, 0.0f);
    	// Angle from 0 to 2π radians, so the start can be anywhere on the circle.
    	float	rad = Mathf.PI * RXRandom.Range(0f, 2f);
		_cursor.x = center.x + Mathf.Cos(rad) * radius;
		_cursor.y = center.y + Mathf.Sin(rad) * radius;
	
		// get goal
		_goal = new Vector2(center.x, center.y);
		Vector2		vec = _goal - _cursor;
		// Mirrors the start through the center: start (10,0) around (0,0) gives goal (-10,0).
		_goal = _cursor + vec * 2.0f;
		
		_countDown = 30;
	}

	public override void HandleAddedToStage() {
        Futile.instance.SignalUpdate += HandleUpdate;
		base.HandleAddedToStage();
    }

    public override void HandleRemovedFromStage() {
        Futile.instance.SignalUpdate -= HandleUpdate;
		base.HandleRemovedFromStage();
    }

	protected void HandleUpdate() {
		_draw.PushPosition(_cursor);
		// Halves the remaining gap each update, so the streak slows as it nears the goal.
		_cursor += (_goal - _cursor) * 0.5f;
		
		if (--_countDown <= 0) {
			RemoveFromContainer();
		}
	}
}
