/*
 * Shows a non-negative integer as a fixed row of single-digit labels, one per decimal place,
 * centered on the container's origin. Setting val clamps it to zero and, when it changes, rewrites
 * each label from the rightmost digit leftward. With animation on, a changed label first squashes
 * vertically; SwapUnit then writes the pending digit, stretches the label back and emits
 * particles. Only _digitsCount places are read, so higher digits are dropped: 2 digits showing 123
 * display 23.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FDigitCounter : FLayoutContainer {
	protected static float MARGIN = -5;
	protected List<FLabel> _labels;
	protected int _digitsCount;
	protected float _labelWidth;
	protected int _val;
	public bool animated = true;
	
	public FDigitCounter(int digitsCount, string fontFile, FTextParams textParams, float size) {
		_digitsCount = digitsCount;
		_labels = new List<FLabel>(_digitsCount);
		FLabel label = new FLabel(fontFile, "0", textParams);
		// The first label only measures the "0" glyph: scale maps its height to size, and that
		// scaled width becomes every slot's width.
		float scale = size / label.textRect.height;
		_labelWidth = label.textRect.width * scale;
		// Example: 2 digits, scaled slot width 20, scale 1 gives 40 + (-5) = 35; the negative
		// margin makes neighbouring slots overlap.
		_width = _labelWidth * _digitsCount + MARGIN * scale * (_digitsCount-1);
		_height = size;
		// x starts at the left edge, moves half a slot to each label's center, then the other half
		// plus the scaled margin.
		float x = -_width * 0.5f;
		for ( int i = 0; i < _digitsCount; i++ ) {
			label = new FLabel(fontFile, "0", textParams);
			label.scale = scale;
			x += _labelWidth * 0.5f;
			label.x = x;
			x += _labelWidth * 0.5f + MARGIN * scale;
			_labels.Add( label );
			AddChild(label);
		}
	}
	
	public override bool Layout() {
		base.Layout();
		return false;
	}
	
	protected void Update(bool animated = false) {
		int value = _val;
		// Walks from the last label (ones place) to the first; with 2 digits and value 7, label 1
		// gets "7" and label 0 gets "0".
		for ( int i = _digitsCount; i-->0; ) {
			FLabel label = _labels[i];
			int digit = value % 10;
			string unitText = string.Empty + digit;
			// The new digit is kept in data until the label has squashed to zero height, then
			// SwapUnit applies it; a squash still running then applies the latest digit.
			label.data = unitText;
			if ( !unitText.Equals(label.text) ) {
				if ( animated ) {
					GoTweenConfig goTweenConfig = new GoTweenConfig()
						.floatProp( "scaleY", 0, false ) // false = not relative prop
						.onComplete(SwapUnit);
					Go.to( label, 0.05f, goTweenConfig );
				} else {
					label.text = unitText;
				}
			}
			// Drops the ones digit, so the next label to the left reads the next decimal place.
			value = (value - digit) / 10;
		}
	}
	
	protected void SwapUnit(AbstractGoTween tween) {
	FLabel label = (tween as GoTween).target as FLabel;
	label.text = (string)label.data;
	GoTweenConfig goTweenConfig = new GoTweenConfig()
		.floatProp( "scaleY", label.scaleX, false ); // false = not relative prop
	Go.to( label, 0.05f, goTweenConfig );
	FxParticles.Stars(label.LocalToGlobal(Vector2.zero), 10, 10, Color.black, FxParticles.COLOR_ZERO);
}
	
	//_____________________________________________________
	// Val
	
	public int val {
		get { return _val; }
		set {
			if ( value < 0 ) value = 0;
			if ( value != _val ) {
				_val = value;
				Update(animated);
			}
		}
	}

}
