/*
 * Shows an MM:SS clock built from two 2-digit counters around a colon label, driven by a float
 * seconds value. Setting seconds clamps at zero, splits it into whole minutes and seconds for the
 * counters, and emits stars at the colon on reaching zero. CountDownGo records the start value and
 * timestamp and schedules HandleTick, which recomputes seconds from elapsed time and reschedules
 * itself until zero. CountDownStop cancels the pending tick.
 */
using UnityEngine;

public class FTimer : FLayoutContainer {
	protected static float MARGIN_SIZE_RATIO = 0.05f;
	protected FDigitCounter _labelMinutes;
	protected FDigitCounter _labelSeconds;
	protected FLabel _separator;
	protected float _labelWidth;
	protected float _seconds;
	protected float _startCountdownSeconds;
	protected double _startCoutdownTime;
	
	public FTimer(string fontFile, FTextParams textParams, float size) {
		_labelMinutes = new FDigitCounter(2, fontFile, textParams, size);
		_labelWidth = _labelMinutes.width;
		_labelSeconds = new FDigitCounter(2, fontFile, textParams, size);
		// Example: size 100 and counter width 70 give 70 × 2 + 5 = 145; the counters sit at ±37.5,
		// half the gap plus half a counter from the center.
		_width = _labelWidth*2 + MARGIN_SIZE_RATIO*size;
		_height = size;
		AddChild(_labelMinutes);
		AddChild(_labelSeconds);
		_labelMinutes.x = -(MARGIN_SIZE_RATIO*size + _labelWidth) * 0.5f;
		_labelSeconds.x = -_labelMinutes.x;
		_separator = new FLabel(fontFile, ":", textParams);
		_separator.scale = size / _separator.textRect.height;
		AddChild(_separator);
	}
	
	public override void HandleAddedToStage() {
		base.HandleAddedToStage();
	}
	
	public override void HandleRemovedFromStage() {
		base.HandleRemovedFromStage();
	}
	
	public override bool Layout() {
		base.Layout();
		return false;
	}
	
	protected void Update() {
		// Example: 125.7 gives 2 minutes and 5 seconds; minutes above 99 lose their higher digits
		// in the 2-digit counter.
		int minutes = Mathf.FloorToInt(_seconds / 60f);
		int seconds = Mathf.FloorToInt(_seconds - minutes*60);
		_labelMinutes.val = minutes;
		_labelSeconds.val = seconds;
	}
	
	public float seconds {
		get { return _seconds; }
		set {
			if ( value < 0 ) value = 0;
			if ( value != _seconds ) {
				_seconds = value;
				Update();
				if (_seconds == 0) FxParticles.Stars(_separator.LocalToGlobal(Vector2.zero), 50, 40, Color.black, FxParticles.COLOR_ZERO, 1.0f);
			}
		}
	}
	
	// Count down
	public void CountDownGo() {
		_startCountdownSeconds = _seconds;
		_startCoutdownTime = TimeUtils.DateTimeToUnixTimestamp();
		// Delayed calls are inaccurate, so, we will correct the value at each tick
		Futile.instance.StartDelayedCallback(HandleTick, DurationToNextTick());
	}
	
	public void CountDownStop() {
		Futile.instance.StopDelayedCall(HandleTick);
	}
	
	protected void HandleTick() {
		double now = TimeUtils.DateTimeToUnixTimestamp();
		// Example: started at 30 with 4.2 elapsed gives 25.8.
		float newValue = _startCountdownSeconds - (float)(now-_startCoutdownTime);
		seconds = newValue;
		// Ticking stops once 0 is reached; the last tick lands just past 0, which clamps to 0.
		if (_seconds > 0) Futile.instance.StartDelayedCallback(HandleTick, DurationToNextTick());
	}
	
	protected float DurationToNextTick() {
		// Aims 0.1 below the current whole second: 12.3 gives 0.4 and 12.95 gives 1.05, both
		// landing at 11.9, just after the digit flips to 11.
		return _seconds - ( Mathf.Floor(_seconds) - 0.1f );
	}
}
