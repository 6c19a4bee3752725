/*
 * Draws a band along one screen edge, holding an optional node centered in it, faded in and out
 * with alpha tweens. Layout sizes the white background button to the chosen thickness across the
 * full screen height or width and puts the node on the band's center. ShowInfo adds it to the
 * popups container, fades it in shortly after, and can schedule HideAndRemove, which fades it out
 * once and then removes it from its container. Each new transition destroys the running one, held
 * in _transitionTween.
 */
using UnityEngine;

public class FInfo : FContainer {
	public float inDuration = 0.25f;
	public float outDuration = 0.2f;
	
	protected FInfoPosition _side;
	protected FNode _node;
	protected FButton _bg;
	protected float _thickness;
	protected bool _removeOnTouch;
	protected GoTween _transitionTween;
	/// <summary>
	/// Set once HideAndRemove starts, so later calls are ignored; Show(true) clears it again.
	/// </summary>
	protected bool _bye;
	
	public FInfo(FInfoPosition side, float thickness, FNode node, Color bgColor, float bgAlpha, bool removeOnTouch = false) {
		_side = side;
		_removeOnTouch = removeOnTouch;
		_thickness = thickness;
		_bg = new FButton("Futile_White", "Futile_White");
		_bg.sprite.color = bgColor;
		_bg.alpha = bgAlpha;
		if (_removeOnTouch) _bg.SignalPress += HandleTouch;
		AddChild(_bg);
		_node = node;
		if (_node != null) {
			// The node is detached from any earlier container before it is added here.
			if (_node.container != null) _node.RemoveFromContainer();
			AddChild(_node);
		}
		// Starts hidden and fully transparent so the first Show fades up from zero.
		isVisible = false;
		alpha = 0;
		Layout();
	}
	
	public static void ShowInfo(FInfo info, float duration) {
		Main.instance.popupsContainer.AddChild(info);
		// Show is deferred by 0.01 seconds; a duration of zero or less schedules no removal, so
		// the band stays until HideAndRemove is called, for example by a touch when removeOnTouch
		// is set.
		Futile.instance.StartDelayedCallback(info.Show, 0.01f);
		if(duration > 0.0f) {
			Futile.instance.StartDelayedCallback(info.HideAndRemove, duration);	
		}
	}
	
	public void Show() {
		Show(true);
	}
	
	public void Show(bool b) {
		// The running fade is destroyed first so two alpha tweens never drive this container at
		// once.
		if ( _transitionTween != null ) _transitionTween.destroy();
		if (b) {
			_bye = false;
			isVisible = true;
			GoTweenConfig goTweenConfig = new GoTweenConfig()
			.floatProp("alpha", 1, false); // false = not relative prop
			_transitionTween = Go.to( this, inDuration, goTweenConfig );
		} else {
			GoTweenConfig goTweenConfig = new GoTweenConfig()
			.floatProp("alpha", 0, false) // false = not relative prop
			.onComplete(HandleTransitionOutCompleted);
			
			// This hide uses a fixed 0.15 seconds instead of outDuration and only hides the
			// container; it does not remove it.
			_transitionTween = Go.to( this, 0.15f, goTweenConfig );
		}
	}
	
	protected void HandleTransitionOutCompleted(AbstractGoTween tween) {
		alpha = 0;
		isVisible = false;
	}
	
	protected void HandleTouch(FButton button) {
		if (_removeOnTouch) HideAndRemove();
	}
	
	public void HideAndRemove() {
		if (_bye) return;
		_bye = true;
		if ( _transitionTween != null ) _transitionTween.destroy();
		GoTweenConfig goTweenConfig = new GoTweenConfig()
		.floatProp("alpha", 0, false)
		.onComplete(FxHelper.Instance.RemoveFromContainer);
		_transitionTween = Go.to( this, outDuration, goTweenConfig );
	}
	
	public void SetSidePositionAndThickness(FInfoPosition side, float thickness) {
		_side = side;
		_thickness = thickness;
		Layout();
	}
	
	public void SetNode(FNode node) {
		if (node == _node) return;
		FNode oldNode = _node;
		_node = node;
		if (_node != null) {
			if (_node.container != null) _node.RemoveFromContainer();
			AddChild(_node);
		}
		// With no previous node, Layout places the new one; otherwise the new node takes the old
		// node's position, which Layout had already set, and the old node is detached. A null node
		// only removes the old one.
		if (oldNode == null) {
			if (_node != null) Layout();
		} else {
			if ( _node != null ) {
				_node.x = oldNode.x;
				_node.y = oldNode.y;
			}
			if ( oldNode.container != null ) oldNode.RemoveFromContainer();
		}
	}
	
	public Vector2 GetNodeGlobalPosition() {
		// Returns the background's position, which Layout also gives the node.
		return _bg.GetPosition();
	}
	
	public void Layout () {
		switch (_side) {
			case FInfoPosition.Left:
				// Example: Left, thickness 100, screen width 1024: the background is 100 wide and
				// full height, at x = -512 + 50 = -462, flush with the left edge.
				_bg.scaleX = _thickness / _bg.hitRect.width;
				_bg.scaleY = Futile.screen.height / _bg.hitRect.height;
				_bg.x = -Futile.screen.halfWidth + _thickness * 0.5f;
				_bg.y = 0;
				break;
			case FInfoPosition.Right:
				_bg.scaleX = _thickness / _bg.hitRect.width;
				_bg.scaleY = Futile.screen.height / _bg.hitRect.height;
				_bg.x = Futile.screen.halfWidth - _thickness * 0.5f;
				_bg.y = 0;
				break;
			case FInfoPosition.Bottom:
				_bg.scaleY = _thickness / _bg.hitRect.height;
				_bg.scaleX = Futile.screen.width / _bg.hitRect.width;
				_bg.y = -Futile.screen.halfHeight + _thickness * 0.5f;
				_bg.x = 0;
				break;
			case FInfoPosition.Top:
				_bg.scaleY = _thickness / _bg.hitRect.height;
				_bg.scaleX = Futile.screen.width / _bg.hitRect.width;
				_bg.y = Futile.screen.halfHeight - _thickness * 0.5f;
				_bg.x = 0;
				break;
		}
		if ( _node != null ) {
			_node.x = _bg.x;
			_node.y = _bg.y;
		}
	}

}
