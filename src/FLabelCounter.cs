/*
 * Shows one number in a label scaled to a given height, either as an int or as a float. GoTo
 * tweens the matching property with a quart-out ease; every change rewrites the text and flags a
 * layout, and Layout then measures the scaled label.
 */
using UnityEngine;

public class FLabelCounter : FLayoutContainer {
	protected FLabel _label;
	protected int _valInt;
	protected float _valFloat;
	/// <summary>
	/// 0 shows valInt and 1 shows valFloat; switching type forces a rewrite even when the value is
	/// equal.
	/// </summary>
	protected int _displayType;
	
	public FLabelCounter(string fontFile, FTextParams textParams, float size) {
		_label = new FLabel(fontFile, _valInt+"", textParams);
		_label.scale = size / _label.textRect.height;
		AddChild(_label);
	}
	
	public override void HandleAddedToStage() {
		base.HandleAddedToStage();
	}
	
	public override bool Layout() {
		float oldWidth = _width;
		float oldHeight = _height;
		_width = _label.textRect.width * _label.scaleX;
		_height = _label.textRect.height * _label.scaleY;
		// Changes under 5 units keep the old size, so the size stays put as the digits change;
		// Layout returns true only when the kept size differs.
		if (Mathf.Abs(_width - oldWidth) < 5) _width = oldWidth;
		if (Mathf.Abs(_height - oldHeight) < 5) _height = oldHeight;
		base.Layout();
		return ( _width != oldWidth || _height != oldHeight );
	}
	
	//_____________________________________________________
	// Val
	
	public int valInt {
		get { return _valInt; }
		set {
			if ( value != _valInt || _displayType != 0 ) {
				_displayType = 0;
				_valInt = value;
				_label.text = _valInt+"";
				SetNeedLayout(false);
			}
		}
	}
	
	public float valFloat {
		get { return _valFloat; }
		set {
			if ( value != _valFloat || _displayType != 1 ) {
				_displayType = 1;
				_valFloat = value;
				_label.text = _valFloat+"";
				SetNeedLayout(false);
			}
		}
	}
	
	public void GoTo(int val, float duration) {
		if (duration <= 0) valInt = val;
		else {
			// Re-assigning the current value switches to int display before the tween starts.
			valInt = _valInt;
			// Any earlier tween is killed so two tweens never drive the same value.
			Go.killAllTweensWithTarget(this);
			GoTweenConfig goTweenConfig = new GoTweenConfig()
				.intProp("valInt", val, false)
				.setEaseType(GoEaseType.QuartOut);
			Go.to( this, duration, goTweenConfig );
		}
	}
	
	public void GoTo(float val, float duration) {
		if (duration <= 0) valFloat = val;
		else {
			valFloat = _valFloat;
			Go.killAllTweensWithTarget(this);
			GoTweenConfig goTweenConfig = new GoTweenConfig()
				.floatProp("valFloat", val, false)
				.setEaseType(GoEaseType.QuartOut);
			Go.to( this, duration, goTweenConfig );
		}
	}
	
}
