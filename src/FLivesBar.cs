/*
 * Draws a row of heart sprites, each split left to right between white and grey, to show a
 * fractional lives count. remainingLives is clamped to [0, maxLives]; on a change, Update fills
 * whole hearts, partly fills the next and empties the rest. GoToAnimated tweens that property and
 * can burst stars from the full hearts at the end. StartOneLifeLostAnimation blinks one heart
 * while it drains and puffs dust on it after 1.5 seconds.
 */
using UnityEngine;

public class FLivesBar : FSizedContainer {
	protected static Color offColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
	private const float MARGIN = -10;
	protected int _maxLives;
	protected float _remainingLives;
	protected int _poofLifeIdx;
	
	public FLivesBar(int maxLives) {
		_maxLives = maxLives;
		_remainingLives = maxLives;
		Init();
		Update();
	}
	
	//_____________________________________________________
	// Val
	
	public float remainingLives {
		get { return _remainingLives; }
		set {
			if ( value < 0 ) value = 0;
			if ( value > _maxLives ) value = _maxLives;
			if ( value != _remainingLives ) {
				_remainingLives = value;
				Update();
			}
		}
	}
	
	//_____________________________________________________
	// Init
	
	protected void Init() {
		FLeftToRightSplitSprite sprite = new FLeftToRightSplitSprite("coeur");
		// Example: 3 hearts 40 wide give 120 + 2 × (-10) = 100; width is clamped at zero when the
		// overlaps exceed the sprite widths.
		_width = _maxLives * sprite.textureRect.width + (_maxLives - 1) * MARGIN;
		if ( _width < 0 ) _width = 0;
		_height = sprite.textureRect.height;
		float x = -_width * 0.5f;
		for ( int i = 0; i < _maxLives; i++ ) {
			sprite = new FLeftToRightSplitSprite("coeur");
			// The random split is overwritten by the Update the constructor calls right after
			// Init.
			sprite.splitRatio = RXRandom.Float();
			sprite.bottomColor = Color.white;
			sprite.topColor = offColor;
			AddChild(sprite);
			x += sprite.textureRect.width * 0.5f;
			sprite.x = x;
			x += sprite.textureRect.width * 0.5f + MARGIN;
		}
	}
	
	protected void Update() {
		// Hearts are read by child index, so they must be the only children, at indices 0 to
		// maxLives - 1. Example: 2.5 of 4 gives hearts 0 and 1 ratio 1, heart 2 ratio 0.5 and
		// heart 3 ratio 0.
		int full = Mathf.FloorToInt(_remainingLives);
		FLeftToRightSplitSprite fltrsprite;
		int i;
		for ( i = 0; i < full; i++ ) {
			fltrsprite = GetChildAt(i) as FLeftToRightSplitSprite;
			fltrsprite.splitRatio = 1;
		}
		// At full lives, full equals _maxLives and no partial heart is set.
		if ( i < _maxLives ) {
			fltrsprite = GetChildAt(i) as FLeftToRightSplitSprite;
			fltrsprite.splitRatio = _remainingLives - full;
			i++;
		}
		for ( ; i < _maxLives; i++ ) {
			fltrsprite = GetChildAt(i) as FLeftToRightSplitSprite;
			fltrsprite.splitRatio = 0;
		}
	}
	
	public void GoToAnimated(float newRemainingLives, float duration, float delay, bool particles = false) {
		// With neither duration nor delay, the value is set at once and the stars burst right
		// away.
		if (duration <= 0 && delay <= 0) {
			remainingLives = newRemainingLives;
			if (particles) HandleGoAnimatedEnd(null);
		} else {
			GoTweenConfig goTweenConfig = new GoTweenConfig()
				.floatProp("remainingLives", newRemainingLives, false) // false = not relative prop
				.setEaseType(GoEaseType.QuartOut);
			goTweenConfig.delay = delay;
			if (particles) goTweenConfig.onComplete(HandleGoAnimatedEnd);
			Go.to( this, duration, goTweenConfig );
		}
	}
	
	protected void HandleGoAnimatedEnd(AbstractGoTween tween) {
		int full = Mathf.FloorToInt(_remainingLives);
		FLeftToRightSplitSprite fltrsprite;
		int i;
		// Stars come only from full hearts.
		for ( i = 0; i < full; i++ ) {
			fltrsprite = GetChildAt(i) as FLeftToRightSplitSprite;
			FxParticles.Stars(fltrsprite.LocalToGlobal(Vector2.zero), 10, 10, Color.red, FxParticles.COLOR_ZERO, 2.0f, true);
		}
	}
	
	public override void HandleRemovedFromStage() {
		base.HandleRemovedFromStage();
	}
	
	public void StartOneLifeLostAnimation(int toLivesCount, float delay) {
		// Starts one above the target so the heart at toLivesCount is full before it drains over 1
		// second after delay. The dust fires 1.5 seconds after this call whatever the delay, at
		// the index stored because Poof takes no argument.
		remainingLives = toLivesCount + 1;
		
		// Make it blinks
		BlinkUtil.Go(GetChildAt(toLivesCount), delay, 0.1f, 0.5f);
		// Make it go to 0
		GoToAnimated(toLivesCount, 1, delay);
		_poofLifeIdx = toLivesCount;
		Futile.instance.StartDelayedCallback(Poof, 1.5f);
	}
	
	protected void Poof() {
		FxParticles.Dust(GetChildAt(_poofLifeIdx).LocalToGlobal(Vector2.zero), 10, 10, 0.5f);
	}
	
}
