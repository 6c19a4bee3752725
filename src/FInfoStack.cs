/*
 * Stacks info boxes vertically around the container's center; each eases toward a computed goal
 * and, after about two seconds, slides down and out. Show adds a box above the stack's top edge
 * and registers the per-frame handler when the first box arrives. HandleUpdate counts down delays,
 * eases positions, starts the exit tween and removes boxes past the bottom edge, unregistering
 * when none remain. _nodes and _data are parallel lists: index i of each describes the same box,
 * so every add and remove touches both.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-box state; yGoalModifier is a property so Go can tween it, and it offsets yGoal while the
/// box leaves.
/// </summary>
public class FInfoStackData {
	public float yGoal;
	public float yGoalModifier { get; set; }
	public float duration;
	public float delay;
	public bool goingAway;
}

public class FInfoStack : FSizedContainer {
	protected List<FSizedContainer> _nodes;
	protected List<FInfoStackData> _data;
	
	public FInfoStack() {
		_nodes = new List<FSizedContainer>();
		_data = new List<FInfoStackData>();
	}
	
	/// <summary>
	/// Only boxes whose delay has run out take space. Example: heights 40 and 60 at scaleY 1 total
	/// 100, so y starts at -50; the first goal is -30 and the second 20, so list order runs bottom
	/// to top.
	/// </summary>
	protected void UpdateGoals() {
		float heights = 0;
		for (int i = 0; i < _nodes.Count; i++) {
			if (_data[i].delay <= 0) {
				FSizedContainer node = _nodes[i];
				heights += node.height * node.scaleY;
			}
		}
		float y = -heights * 0.5f;
		for (int i = 0; i < _nodes.Count; i++) {
			if (_data[i].delay <= 0) {
				FSizedContainer node = _nodes[i];
				FInfoStackData data = _data[i];
				y += node.height * node.scaleY * 0.5f;
				data.yGoal = y;
				y += node.height * node.scaleY * 0.5f;
			}
		}
	}
	
	public void Show(string txt, float delay = 0) {
		Show(new FInfoGameplay(txt), delay);
	}
	
	public void Show(FSizedContainer container, float delay = 0) {
		AddChild( container );
		container.x = 0;
		// Enters just above the stack's top edge, then eases down to its goal.
		container.y = _height * 0.5f + container.height * container.scaleY * 0.5f;
		_nodes.Add( container );
		FInfoStackData data = new FInfoStackData();
		data.delay = delay;
		_data.Add( data );
		UpdateGoals();
		if ( _nodes.Count == 1 ) {
			// Subscribing only for the first box keeps a single subscription while the list is
			// non-empty.
			Futile.instance.SignalUpdate += HandleUpdate;
		}
	}
	
	protected void HandleUpdate() {
		bool changed = false;
		// i caches the count and is lowered whenever an entry moves or is removed.
		for ( int i = _data.Count, j = 0; j < i; j++ ) {
			FSizedContainer node = _nodes[j];
			FInfoStackData data = _data[j];
			if ( data.delay > 0 ) {
				data.delay -= Time.deltaTime;
				if ( data.delay <= 0 ) {
					// Insert last
					_data.Add(data);
					_nodes.Add(node);
					// Remove
					_data.RemoveAt(j);
					_nodes.RemoveAt(j);
					changed = true;
					j--;
					i--;
				}
			} else if ( !data.goingAway ) {
				// Each frame closes 10% of the remaining gap, so the speed depends on the frame
				// rate.
				node.y += ( data.yGoal - node.y) * 0.1f;
				data.duration += Time.deltaTime;
				if ( data.duration > 2 ) {
					GoTweenConfig goTweenConfig = new GoTweenConfig()
					.floatProp( "yGoalModifier", -_height - node.height * node.scaleY * 0.5f, false ) // false = not relative prop
					.setEaseType(GoEaseType.QuartIn);
					Go.to(data, 0.9f, goTweenConfig );
					data.goingAway = true;
				}
			} else {
				node.y += ( data.yGoal + data.yGoalModifier - node.y) * 0.1f;
				// Gone once the box's top has passed the stack's bottom edge.
				if ( node.y <= -_height * 0.5f - node.height * node.scaleY * 0.5f ) {
					GoneAway(node);
					changed = true;
					j--;
					i--;
				}
			}
		}
		if ( changed ) {
			UpdateGoals();
		}
	}
	
	protected void GoneAway(FSizedContainer node) {
		// Remove
		int index = _nodes.IndexOf(node);
		_nodes.RemoveAt(index);
		_data.RemoveAt(index);
		node.RemoveFromContainer();
		if ( _nodes.Count == 0 ) {
			Futile.instance.SignalUpdate -= HandleUpdate;
		}
	}
	
	protected void HandleGoneAway(AbstractGoTween tween) {
		FSizedContainer node = (tween as GoTween).target as FSizedContainer;
		GoneAway(node);
	}
	

}
