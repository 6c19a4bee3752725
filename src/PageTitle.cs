/*
 * Runs the title screen. Start builds the background, logo and prompt label, plays the music and
 * starts a chain of delayed callbacks. The logo fades in at 0.75 s. The idle animation and a
 * full-screen button start at 1.25 s, the sound plays at 1.74 s, the prompt appears at 4.75 s and
 * the page proceeds on its own at 6.0 s. A tap, a key press or the timed proceed all lead to
 * HandleScreenTap, which fades to the game page. The resize handler is attached while the page is
 * on stage and triggers Layout.
 */
using UnityEngine;

public class PageTitle : Page {
	
	protected FSprite _bg;
	protected FAnimatableSprite _titleSprite;
	protected FSizedContainer _innerContainer;
	protected FEmptyButton _screenButton;
	protected FLabel _proceedLabel;
	
	public PageTitle () {
	}
	
	public override void HandleAddedToStage () {
		Futile.screen.SignalResize += HandleResize;
		base.HandleAddedToStage();
	}
	
	public override void HandleRemovedFromStage () {
		Futile.screen.SignalResize -= HandleResize;
		base.HandleRemovedFromStage();
	}
	
	public override void Start () {
		FSoundManager.PlayMusic("dungeonintro0", 1.0f, false, false);
		
		_bg = new FSprite("Futile_White");
		AddChild(_bg);
		
		_innerContainer = new FSizedContainer();
		AddChild(_innerContainer);
		
		_titleSprite = new FAnimatableSprite("Anim-logo_0024_Image-12", "Animations/title");
		_innerContainer.AddChild(_titleSprite);
		_titleSprite.alpha = 0;
		
		_proceedLabel = new FLabel("trajan", "Tap to proceed", Config.bigTextParams);
		
		_proceedLabel.alpha = 0;
		_proceedLabel.color = Color.black;
		
		_proceedLabel.scale = 0.6f;
		
		AddChild(_proceedLabel);
		
		Futile.instance.StartDelayedCallback(DelayedFadeInAnimation, 0.75f);
		
		HandleResize(false);

		WaveExploPostProcessing.Get(false).StartIt(Vector2.zero, 0, 0.6f, 0.05f);
		
		Main.PageEventLog("pagetitle");

	}
	
	protected void DelayedFadeInAnimation() {
		
		FxUtils.FadeIn(_titleSprite, 0.5f);
		Futile.instance.StartDelayedCallback(DelayedRunAnimation, 0.5f);
		Futile.instance.StartDelayedCallback(DelayedAnimationSound, 0.99f);
		
		// The tween's end values are the current scale and y, captured before the logo shrinks to
		// 93% and drops 5 units, so over 7 seconds it grows back into place.
		GoTweenConfig conf = new GoTweenConfig().floatProp("scale", _titleSprite.scale).floatProp("y", _titleSprite.y);
		_titleSprite.scale *= 0.93f;
		_titleSprite.y -= 5;
		Go.to(_titleSprite, 7, conf);
	}
	
	protected void DelayedAnimationSound() {
		FSoundManager.PlaySound("mergemetal0");
	}
	
	protected void DelayedRunAnimation() {
		_titleSprite.RunAnimation("idle", false);
		// The button is sized to the screen when it is created, and Layout rescales it after any
		// resize.
		_screenButton = new FEmptyButton(Futile.screen.width, Futile.screen.height, "menu0");
		_screenButton.SignalRelease += HandleScreenTap;
		AddChild(_screenButton);
		
		Futile.instance.StartDelayedCallback(ShowTapToProceed, 3.5f);
	}
	
	protected void ShowTapToProceed() {
		FxUtils.FadeIn(_proceedLabel, 0.5f);
		Futile.instance.StartDelayedCallback(HandleAutoProceed, 1.25f);
	}
	
	protected void HandleAutoProceed() {
		HandleScreenTap(null);
	}
	
	protected void HandleScreenTap(FButton button) {
		// Once the page is exiting, later taps, key presses or the timed proceed return without
		// starting a second fade.
		if (exiting) {
			return;
		}
		
		Main.instance.FadeToPage(PageType.PageGame);
		
		WaveExploPostProcessing.Get(false).StartIt(Vector2.zero, 0.01f, 0.6f, 0.5f);
	}
	
	public override void HandleResize (bool wasOrientationChange) {
		if (!HandleResizeCheck())
			return;
		
		SetNeedLayout(false);
	}
	
	public override bool Layout () {
		_bg.scaleX = Futile.screen.width / _bg.textureRect.width;
		_bg.scaleY = Futile.screen.height / _bg.textureRect.height;
		
		// The background is stretched to the screen, while the logo is fitted inside the screen
		// rectangle.
		SpriteUtils.Fit(_titleSprite, new Rect(-Futile.screen.halfWidth, -Futile.screen.halfHeight, Futile.screen.width, Futile.screen.height));

		// The button exists only after DelayedRunAnimation, so layouts before then skip it.
		if (_screenButton != null) {
			_screenButton.scaleX = Futile.screen.width / _screenButton.hitRect.width;
			_screenButton.scaleY = Futile.screen.height / _screenButton.hitRect.height;
		}
		
		// This keeps the prompt's bottom edge 5 units above the screen's bottom.
		_proceedLabel.y = -Futile.screen.halfHeight + _proceedLabel.textRect.height * _proceedLabel.scaleY * 0.5f + 5.0f;
		
		base.Layout ();
		return false;
	}
	
	protected override void CheckKeyboard () {
		base.CheckKeyboard();
		// Keys are ignored until the screen button exists, so they take effect at the same time as
		// taps.
		if (Input.anyKeyDown && _screenButton != null) {
			HandleScreenTap(null);
		}
	}
}
