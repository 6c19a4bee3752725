/*
 * Draws an edge-anchored panel whose background matches the size of the node it holds, flush
 * against the chosen screen side. SetNode either swaps the node at once or, when animated and
 * already visible, fades the panel and nudges it 20 units toward its edge. The node is swapped on
 * completion, and the panel slides back and fades in; when hidden, it swaps first and then shows.
 * Each transition destroys the previous tween kept in _transitionTween.
 */
using UnityEngine;

public class FSizedInfo : FContainer {
	protected FInfoPosition _side;
	protected FSizedContainer _node;
	protected FButton _bg;
	protected GoTween _transitionTween;
	/// <summary>
	/// Holds the node to install once the fade-out finishes.
	/// </summary>
	protected FSizedContainer _transitionNode;
	

	public FSizedInfo(FInfoPosition side, Color bgColor, float bgAlpha) {
		_side = side;
		_bg = new FButton("Futile_White", "Futile_White");
		_bg.sprite.color = bgColor;
		_bg.alpha = bgAlpha;
		AddChild(_bg);
		isVisible = false;
		alpha = 0;
	}
	
	public FSizedContainer node { get { return _node; } }
	
	public void HideAndRemove() {
		if (_transitionTween != null) _transitionTween.destroy();
		GoTweenConfig goTweenConfig = new GoTweenConfig()
			.floatProp("alpha", 0, false)
			.onComplete(FxHelper.Instance.RemoveFromContainer)
			.setEaseType(GoEaseType.BackIn);
		_transitionTween = Go.to( this, 0.2f, goTweenConfig );
	}
	
	public void Resize() {
		Layout();
	}
	
	public void SetSidePosition(FInfoPosition side) {
		_side = side;
		Layout();
	}
	
	public void SetNode(FSizedContainer node, bool animated) {
		if (!animated) {
			ReplaceNode(node);
		} else {
			if (isVisible) {
				_transitionNode = node;
				Show(false);
			} else {
				ReplaceNode(node);
				Show(true);
			}
		}
	}
	
	protected void Show(bool b) {
		if (_transitionTween != null) _transitionTween.destroy();
		if (b) {
			isVisible = true;
			GoTweenConfig goTweenConfig = new GoTweenConfig()
				.floatProp("x", 0, false)
				.floatProp("y", 0, false)
				.floatProp("alpha", 1, false)
				.setEaseType(GoEaseType.QuartOut);
			_transitionTween = Go.to( this, 0.35f, goTweenConfig );
		} else {
			GoTweenConfig goTweenConfig = new GoTweenConfig()
				.floatProp("alpha", 0, false)
				.onComplete(HandleTransitionOutCompleted);
			switch (_side) {
				case FInfoPosition.Left:
					// true makes these offsets relative to the current position.
					goTweenConfig.floatProp("x", -20, true);
					break;
				case FInfoPosition.Right:
					goTweenConfig.floatProp("x", 20, true);
					break;
				case FInfoPosition.Bottom:
					goTweenConfig.floatProp("y", -20, true);
					break;
				case FInfoPosition.Top:
					goTweenConfig.floatProp("y", 20, true);
					break;
			}
			goTweenConfig.setEaseType(GoEaseType.QuartIn);
			_transitionTween = Go.to( this, 0.35f, goTweenConfig );
		}
	}
	
	protected void HandleTransitionOutCompleted(AbstractGoTween tween) {
		alpha = 0;
		isVisible = false;
		// ReplaceNode ignores null, so a null pending node keeps the current node, which is then
		// shown again.
		ReplaceNode(_transitionNode);
		_transitionNode = null;
		Show(true);
	}
	
	protected void ReplaceNode(FSizedContainer node) {
		// A null node leaves the current node in place.
		if (node == _node) return;
		if (node != null) {
			if (_node != null && _node.container != null) _node.RemoveFromContainer();
			if (node.container != null) node.RemoveFromContainer();
			AddChild(node);
			_node = node;
			Layout();
		}
	}
	
	public Vector2 GetNodeGlobalPosition() {
		return _bg.GetPosition();
	}
	
	public void Layout () {
		// Without a node nothing is sized; the background keeps its previous size.
		if (_node == null) return;
		// Unlike FInfo, the background matches the node's scaled size. Example: a 200×50 node at
		// Bottom with screen height 768 gives y = -384 + 25 = -359 and x = 0.
		_bg.scaleX = _node.width * _node.scaleX / _bg.hitRect.width;
		_bg.scaleY = _node.height * _node.scaleY / _bg.hitRect.height;
		switch (_side) {
			case FInfoPosition.Left:
			_bg.x = -Futile.screen.halfWidth + _node.width * _node.scaleX * 0.5f;
				_bg.y = 0;
				break;
			case FInfoPosition.Right:
			_bg.x = Futile.screen.halfWidth - _node.width * _node.scaleX * 0.5f;
				_bg.y = 0;
				break;
			case FInfoPosition.Bottom:
			_bg.y = -Futile.screen.halfHeight + _node.height * _node.scaleY * 0.5f;
				_bg.x = 0;
				break;
			case FInfoPosition.Top:
			_bg.y = Futile.screen.halfHeight - _node.height * _node.scaleY * 0.5f;
				_bg.x = 0;
				break;
		}
		if ( _node != null ) {
			_node.x = _bg.x;
			_node.y = _bg.y;
		}
	}

}
