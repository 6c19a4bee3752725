/*
 * Runs the main game screen. Start builds a grid, its background, a light shadow, particles, an
 * info stack and a strip of pause, sound and rotation-lock buttons, and Layout places them for
 * portrait or landscape after each resize. Touch drags and arrow keys become grid swipe calls, and
 * touches that never became swipes are passed to the background as taps. Menus, confirmations and
 * game-over text appear as a diamond popup that grows out of the background's light-source
 * position and shrinks back into it; while that popup exists or is animating, input is held back.
 * A static flag carries rewind mode into the next instance of this page, which is reloaded after
 * each rewind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PageGame : Page, FSingleTouchableInterface
{
	/// <summary>
	/// Set just before this page is reloaded after a rewind. Start copies it into rewindMode and
	/// clears it, so only the next instance sees it.
	/// </summary>
	public static bool nextPageRewindMode = false;
	public bool rewindMode = false;

	/// <summary>
	/// Shared by all instances and incremented once per HandleUpdate; nothing here resets it.
	/// </summary>
	public static int frameCount = 0;

	public const float MENU_SIZE = 40f;

	/// <summary>
	/// Stays percent-encoded because the contact handlers append it unchanged to a mailto link.
	/// </summary>
	protected static string legendaryBody = "Congrats%20for%20combining%20this%20item%20!%20To%20be%20honnest%2C%20we%20never%20thought%20someone%20would%20ever%20do%20it.%20Tell%20us%20your%20thoughts%20about%20the%20game%20and%20how%20you%20managed%20to%20master%20it%20so%20well%20(Do%20you%20have%20a%20favorite%20strategy%20%3F%20how%20many%20hours%20did%20you%20play%20%3F%20Is%20your%20cat%20still%20alive%20%3F)%2C%20and%20as%20soon%20as%20we%20work%20on%20some%20more%20powerfull%20items%2C%20we%20will%20count%20on%20you%20to%20help%20us%20design%20them.%0AThe%20BoneSwiper%20team";

	/// <summary>
	/// Minimum drag along the dominant axis, in touch coordinates, before a touch counts as a
	/// swipe.
	/// </summary>
	protected static float MIN_SWIPE_DIST = 20f;

	protected Grid _grid;

	protected GridBg _gridBg;

	protected GridTile _clickedTile;

	private FScrollContainer _scrollContainer;

	protected FSprite _bg;

	/// <summary>
	/// Day backdrop colour, also used to tint the rewind overlay panel.
	/// </summary>
	public static Color BG_DAY_COLOR = new Color(0.3372549f, 0.3372549f, 0.33333334f);

	public static Color BG_NIGHT_COLOR = new Color(0.039215688f, 0.039215688f, 0.039215688f);

	protected FInfoStack _infoStack;

	public FLightSourceShadow lightSourceShadow;

	protected List<FButton> _interfaceButtons;

	protected FDebugFrameRateGraph _fps;

	protected Veil _rewindModeVeil;
	protected FSliceButton _rewindModeMore;
	protected FSliceButton _rewindModeOK;
	protected FSprite _rewindModeBg;
	/// <summary>
	/// Parent of lightSourceShadow, so the shadow can be detached at night and re-added by day
	/// without losing its draw position between the grid background and the grid.
	/// </summary>
	private FContainer _lightShwadowContainer;

	protected static Color COLOR_BTN_ON_DAY = Color.white;

	protected static Color COLOR_BTN_OFF_DAY = Color.gray;

	protected static Color COLOR_BTN_ON_NIGHT = new Color(0.7f, 0.7f, 0.7f);

	protected static Color COLOR_BTN_OFF_NIGHT = new Color(0.4f, 0.4f, 0.4f);


	protected float _bottomButtonMargin;

	protected GoTween _pauseFxTween;

	protected GoTween _rotationLockFxTween;

	protected GoTween _soundMuteFxTween;

	/// <summary>
	/// True from an accepted touch start until the touch swipes, ends or is cancelled. A touch that
	/// ends while this is still true is treated as a tap.
	/// </summary>
	private bool touchDown;

	/// <summary>
	/// Selects the night button tints in UpdateInterfaceButtons; PeaceTime sets it and WarTime
	/// clears it.
	/// </summary>
	protected bool _peaceTime;

	/// <summary>
	/// Handle of the pending deferred save, kept so that a new request or an immediate save can
	/// cancel it.
	/// </summary>
	private FDelayedCallback _saveDelayedCallback;

	/// <summary>
	/// Non-null while a diamond popup is showing; swipes and touch moves are ignored then.
	/// HideLosange clears it at once, while the sprite keeps animating out.
	/// </summary>
	protected FSprite _losangePopup;

	/// <summary>
	/// Running show or hide tween of the popup sprite. While it is non-null, touch begins,
	/// touch-end taps and swipes are refused.
	/// </summary>
	protected GoTween _losangeTween;

	protected GoTween _losangeOverlayTween;

	/// <summary>
	/// Callback given to ShowLosange; it runs once, after the popup finishes hiding.
	/// </summary>
	protected Action _losangeOverAction;

	protected LosangePopup _losangePopupOverlay;

	protected Veil _veil;

	public bool canShowInfoStack = true;

	protected float _gearMargin = 2f;
	protected float _gearSize = 40f;
	/// <summary>
	/// Thickness of the button strip. Layout offsets the grid by half of it and scales each button
	/// to it minus 4.
	/// </summary>
	protected float _interfaceSize = 40f;

	/// <summary>
	/// Start point of the current touch; swipe direction is measured from here.
	/// </summary>
	private Vector2 touchStartPos = Vector2.zero;

	public PageGame ()
	{

	}

	override public void HandleAddedToStage()
	{
		// Subscribed only while the page is on stage; HandleRemovedFromStage unsubscribes, so a
		// removed page gets no resize calls.
		Futile.screen.SignalResize += HandleResize;

		base.HandleAddedToStage();
	}

	override public void HandleRemovedFromStage()
	{
		Futile.screen.SignalResize -= HandleResize;

		base.HandleRemovedFromStage();
	}

	override public void Bye()
	{
		_grid.Bye();

		base.Bye();
	}

	override public void Start()
	{
		// The rewind flag is consumed before anything below reads rewindMode.
		if(nextPageRewindMode) {
			rewindMode = true;
			nextPageRewindMode = false;
		}

		base.EnableSingleTouch();

		SetSizes();

		// A white texture tinted to the night colour; Layout scales it to cover the whole screen.
		_bg = new FSprite("Atlases/menus0_White");
		_bg.color = BG_NIGHT_COLOR;
		AddChild(_bg);

		_interfaceButtons = new List<FButton>();
		// Buttons are stored in a fixed order: 0 pause, 1 sound, 2 rotation lock. PauseFx,
		// SoundMuteFx and UpdateInterfaceButtons address them by these indices. The placeholder
		// textures are replaced by UpdateInterfaceButtons.
		FButton btn = new FPageGameButton(this, "pictos/pause_day", "pictos/pause_day", null, "menu0");
		AddChild(btn);
		btn.SetColors(Color.white, Color.gray);
		_interfaceButtons.Add(btn);
		btn.SignalRelease += HandlePause;

		btn = new FPageGameButton(this, "pictos/pause_day", "pictos/pause_day", null, null);
		AddChild(btn);
		btn.SetColors(Color.white, Color.gray);
		_interfaceButtons.Add(btn);
		btn.SignalRelease += HandleSound;

		btn = new FPageGameButton(this, "pictos/pause_day", "pictos/pause_day", null, "menu0");
		AddChild(btn);
		btn.SetColors(Color.white, Color.gray);
		_interfaceButtons.Add(btn);
		btn.SignalRelease += HandleRotationLock;

		// Sets the real icons and tints now that all three buttons exist.
		UpdateInterfaceButtons();

		_infoStack = new FInfoStack();

		_grid = new Grid(this, 4, 4, Config.tileSize, 0);

		_gridBg = new GridBg(_grid);
		AddChild(_gridBg);

		// The AddChild order fixes drawing order: backdrop, buttons, grid background, shadow,
		// grid, additive container, rewind overlay, particles, and the info stack on top.
		_lightShwadowContainer = new FContainer();
		AddChild(_lightShwadowContainer);
		lightSourceShadow = new FLightSourceShadow(Futile.screen.width, Futile.screen.height);
		lightSourceShadow.alpha = 0.075f;
		_lightShwadowContainer.AddChild(lightSourceShadow);

		if(_grid != null) {
			AddChild(_grid);
		}

		additiveShaderContainer = new FContainer();
		AddChild(additiveShaderContainer);

		if(rewindMode) {
			// Number of rewinds still possible. At zero or less the page leaves rewind mode and
			// builds no overlay.
			int l = GenericProgressData.Instance.currentGameSession.CanRewind();

			if(l > 0) {
				// The veil, tinted panel and two buttons form the rewind overlay above the grid.
				// The buttons start disabled and ShowRewindTuto enables them half a second later.
				_rewindModeVeil = new Veil(0.5f);
				_rewindModeVeil.tappedAction = HandleModeRewindTap;
				// Detached first in case it already has a parent, so it ends up on this page at
				// this draw position.
				_rewindModeVeil.RemoveFromContainer();
				AddChild(_rewindModeVeil);

				_rewindModeBg = new FSprite("Atlases/menus0_White");
				_rewindModeBg.color = BG_DAY_COLOR;
				_rewindModeBg.alpha = 0.75f;
				AddChild(_rewindModeBg);

				_rewindModeMore = GetMenuButton("Rewind more", HandleRewindMore) as FSliceButton;
				AddChild(_rewindModeMore);

				_rewindModeOK = GetMenuButton("I'm fine", HandleRewindFine) as FSliceButton;
				AddChild(_rewindModeOK);

				_rewindModeMore.isEnabled = false;
				_rewindModeOK.isEnabled = false;

				Futile.instance.StartDelayedCallback(ShowRewindTuto, 0.5f);
			} else {
				rewindMode = false;
			}
		}

		_particles = new FParticleSystem(Config.PARTICLES_MAX);
		AddChild(_particles);

		AddChild(_infoStack);

		// Forces a first layout pass before the grid starts.
		HandleResize(true);

		if(_grid != null) {
			_grid.Start();
		}

		Main.PageEventLog("pagegame_" + Main.GetLogPlayTime());
	}

	protected void HandleModeRewindTap(Veil veil)
	{

	}

	protected void HandleRewindFine(FSliceButton button)
	{
		// Fades out all four overlay nodes, then drops the references. Clearing rewindMode lets
		// ShowLosange work again.
		FxUtils.FadeOut(_rewindModeVeil, 0.25f, true);
		FxUtils.FadeOut(_rewindModeBg, 0.25f, true);
		FxUtils.FadeOut(_rewindModeMore, 0.25f, true);
		FxUtils.FadeOut(_rewindModeOK, 0.25f, true);

		rewindMode = false;
		_rewindModeVeil = null;
		_rewindModeBg = null;
		_rewindModeMore = null;
		_rewindModeOK = null;
	}

	protected void HandleRewindMore(FSliceButton button)
	{
		DoRewind();
	}

	protected void ShowRewindTuto()
	{
		// Enabled only now, after the 0.5 s delay set in Start, so an early tap cannot trigger
		// them.
		_rewindModeMore.isEnabled = true;
		_rewindModeOK.isEnabled = true;

		TutoManager.instance.RequestShowTutoNow(TutoType.RewindMore, 0, _rewindModeMore, Vector2.zero, null, null, 30f);
	}

	protected void InitSomeResources()
	{
		// Spawns one dust particle at ten times the screen size, far outside the visible area.
		FxParticles.Dust(new Vector2(Futile.screen.width * 10, Futile.screen.height * 10), 1);
	}

	override public void HandleResize(bool wasOrientationChange)
	{
		// The base check decides whether this resize needs handling at all.
		if(!HandleResizeCheck()) {
			return;
		}

		_infoStack.width = Futile.screen.width;
		_infoStack.height = Futile.screen.height;

		lightSourceShadow.SetSize(Futile.screen.width, Futile.screen.height);
		// Places the light beyond the top-left corner: on a 320x480 screen it sits at (-320, 480).
		lightSourceShadow.lightSource = new Vector2(-Futile.screen.width, Futile.screen.height);

		// The actual repositioning happens in Layout.
		SetNeedLayout(false);
	}

	public void ShakePeaceTimeBlocked()
	{
		ShakeUtil.Go(_gridBg, 1.5f, 3f);
	}

	override public bool Layout()
	{
		if(_grid == null) {
			return false;
		}

		// The grid lays itself out first, so its size is known before it is fitted.
		_grid.Layout();

		// Cancels any shake so the background is not left offset from its new position.
		ShakeUtil.Cancel(_gridBg);

		Rect bandRect;
		float additionalW = 0;
		float additionalH = 0;

		// In portrait the buttons take a strip at the bottom, so the grid sits half a strip lower.
		// With a 320x480 screen and a 40 strip, the fit band runs from y = -200 to 240, 320 wide
		// by 440 high.
		if(Main.instance.IsPortrait()) {
			_grid.x = 0;
			_grid.y = -_interfaceSize * 0.5f;

			bandRect = new Rect(-Futile.screen.halfWidth, -Futile.screen.halfHeight + _interfaceSize, Futile.screen.width, Futile.screen.height - _interfaceSize);

			// The diamond's extra size is added on one axis only for the fit and subtracted
			// afterwards, so the fit leaves room for it without changing the stored size.
			additionalH = _gridBg.losangeAdditionalSize;
		} else {
			_grid.x = _interfaceSize * 0.5f;
			_grid.y = 0;

			bandRect = new Rect(-Futile.screen.halfWidth + _interfaceSize, -Futile.screen.halfHeight, Futile.screen.width - _interfaceSize, Futile.screen.height);

			additionalW = _gridBg.losangeAdditionalSize;
		}

		_gridBg.SetPosition(_grid.GetPosition());

		_gridBg.Layout();

		// Stretches the white texture to cover the screen.
		_bg.scaleX = Futile.screen.width / _bg.textureRect.width;
		_bg.scaleY = Futile.screen.height / _bg.textureRect.height;

		_gridBg.width += additionalW;
		_gridBg.height += additionalH;

		// Both are fitted into the same band; the grid then copies the background's scale so the
		// two stay matched.
		SizedContainerUtils.Fit(_gridBg, bandRect, 0);
		SizedContainerUtils.Fit(_grid, bandRect, 0);

		UpdateInterfaceButtons();

		if(Main.instance.IsPortrait()) {
			// Buttons are centred in the gap below the background. With halfHeight 240, background
			// y -20, height 300 and scale 1, the bottom edge is -170 and buttonsY is (-240 - 20 -
			// 150) / 2 = -205.
			float buttonsY = (-Futile.screen.halfHeight + _gridBg.y - _gridBg.height * 0.5f * _gridBg.scale) * 0.5f;

			// Spaces the buttons evenly: three buttons on a 320-wide screen are 80 apart, at x =
			// -80, 0 and 80.
			float s = Futile.screen.width / (_interfaceButtons.Count + 1);
			float xx = -Futile.screen.halfWidth + s;
			foreach(FButton button in _interfaceButtons) {
				button.x = xx;
				button.y = buttonsY;

				xx += s;

				// Scaled so the hit rect is 4 units smaller than the strip.
				button.scale = (_interfaceSize - 4) / button.hitRect.height;
			}
		} else {
			float buttonsX = (-Futile.screen.halfWidth + _gridBg.x - _gridBg.width * 0.5f * _gridBg.scale) * 0.5f;

			float s = Futile.screen.height / (_interfaceButtons.Count + 1);
			float yy = -Futile.screen.halfHeight + s;
			foreach(FButton button in _interfaceButtons) {
				button.x = buttonsX;
				button.y = yy;

				yy += s;

				button.scale = (_interfaceSize - 4) / button.hitRect.width;
			}
		}

		// Restores the stored size after fitting.
		_gridBg.width -= additionalW;
		_gridBg.height -= additionalH;

		_grid.scale = _gridBg.scale;

		// An open popup skips its tween and jumps to the fully shown state for the new layout. Its
		// texture diagonal is scaled to the score-to-light distance plus the diamond size, and it
		// is centred on the background.
		if(_losangePopup != null) {
			if(_losangeTween != null) {
				_losangeTween.destroy();
			}

			float h = Mathf.Sqrt(_losangePopup.textureRect.width * _losangePopup.textureRect.width + _losangePopup.textureRect.height * _losangePopup.textureRect.height);
			_losangePopup.scale = ((_gridBg.GetScoreGlobalPos() - _gridBg.GetLightSourceGlobalPos()).magnitude + _gridBg.GetLosangesSize()) / h;

			_losangePopup.x = _gridBg.x;
			_losangePopup.y = _gridBg.y;
		}

		if(_losangePopupOverlay != null) {
			if(_losangeOverlayTween != null) {
				_losangeOverlayTween.destroy();
			}

			float size = (_gridBg.GetScoreGlobalPos() - _gridBg.GetLightSourceGlobalPos()).magnitude + _gridBg.GetLosangesSize();
			_losangePopupOverlay.diagonalSize = size;

			_losangePopupOverlay.x = _gridBg.x;
			_losangePopupOverlay.y = _gridBg.y;
		}

		base.Layout();

		return false;
	}

	/// <summary>
	/// Builds a text-only button with an invisible sprite, sized to its label plus 50 by 10
	/// padding; the label is then drawn at 0.9 scale.
	/// </summary>
	static public FNode GetMenuButton(string text, FSliceButton.FSliceButtonSignalDelegate action)
	{
		FSliceButton button = new FSliceButton(64, 64, "empty", "empty", Color.white, Color.white, "menu0");

		button.AddLabelA("Atlases/menus0_trajan", text, Config.bigTextParams, 1.0f, 0, Color.white);
		button.SetLabelColors(Color.white, Color.gray);
		button.sprite.alpha = 0f;
		button.SignalRelease += action;

		button.SetSizeOrScale(button.labelA.textRect.width + 50, button.labelA.textRect.height + 10);

		button.labelA.scale = 0.9f;

		return button;
	}

	public void GameOver()
	{
		// Cancels any pending delayed GameOver call, so the end screen is not shown a second time.
		Futile.instance.StopDelayedCall(GameOver);

		bool b = false;

		if(!b) {
			GameEnd();
		}
	}

	protected void DoRewind()
	{
		// The number of steps undone depends on the swipe mode: 20 in one mode, 1 otherwise.
		if(Config.SWIPE_MODE_THREES) {
			GenericProgressData.Instance.currentGameSession.Rewind(20);
		} else {
			GenericProgressData.Instance.currentGameSession.Rewind(1);
		}

		FSoundManager.PlaySound("rewind0");

		// The reloaded page reads this flag in Start and shows the rewind overlay again, so the
		// player can keep rewinding.
		nextPageRewindMode = true;
		Main.instance.FadeToPage(PageType.PageGame, Color.black, 1.5f, true, null, false, true);
	}

	protected void HandleGameEnd(FSliceButton button)
	{
		HideLosange();

		Futile.instance.StartDelayedCallback(GameEnd, 0.25f);
	}

	/// <summary>
	/// A tie with the stored maximum also counts as a best score.
	/// </summary>
	protected bool IsBestScore()
	{
		bool bestScore = false;

		if(GenericProgressData.Instance.currentGameSession.kills >= GenericProgressData.Instance.maxKills) {
			bestScore = true;
		}

		return bestScore;
	}

	protected void GameEnd()
	{
		List<FNode> upItems = new List<FNode>() {
			GetMenuButton("Restart", HandleRestart)
		};

		List<FNode> downItems = new List<FNode>() {
			GetMenuButton("Statistics", HandleGoStatistics)
		};

		// In two-player mode the winner is the remaining hero, numbered from zero (param0 0 gives
		// "Player 1 Wins"). The kill word is singular only for exactly 1: 1 gives "enemy", while 0
		// or 2 give "enemies".
		if(GenericProgressData.Instance.currentGameSession.is2PMode()) {
			CharacterTile cT = _grid.GetRemainingHero();
			string s;

			if(cT == null) {
				s = "Game Over No Winners";
			} else {
				s = "Player " + (cT.param0 + 1) + " Wins";
			}

			ShowLosange("losange_menu", null, 0, new LosangePopup(Futile.screen.width, s + "<br/>-You killed " + GenericProgressData.Instance.currentGameSession.kills + " enem" + (GenericProgressData.Instance.currentGameSession.kills == 1 ? "y" : "ies") + "-", upItems, downItems, IsBestScore()));
		} else {
			ShowLosange("losange_menu", null, 0, new LosangePopup(Futile.screen.width, "Game Over<br/>-You killed " + GenericProgressData.Instance.currentGameSession.kills + " enem" + (GenericProgressData.Instance.currentGameSession.kills == 1 ? "y" : "ies") + "-", upItems, downItems, IsBestScore()));
		}
	}

	public void Options()
	{
		List<FNode> upItems = new List<FNode>() {
			GetMenuButton("Credits", HandleGoCredits),
			GetMenuButton("Reset tuto", HandleResetTuto),
			GetMenuButton("Statistics", HandleGoStatistics),
			GetMenuButton("Restart", HandleRestart)
		};
		// Inserted at index 2, so the menu reads Credits, Reset tuto, Leaderboards, Statistics,
		// Restart.
		upItems.Insert(2, GetMenuButton("Leaderboards", HandleLeaderboards));

		ShowLosange("losange_menu", null, 0, new LosangePopup(Futile.screen.width, null, upItems, null, false));
	}

	protected void HandleRestart(FSliceButton button)
	{
		HideLosange();

		// After game over the restart skips confirmation. Otherwise the confirmation waits 0.25 s,
		// longer than the 0.17 s hide animation.
		if(_grid.gameover) {
			HandleConfirmRestart1P(null);
		} else {
			Futile.instance.StartDelayedCallback(AskConfirmRestart, 0.25f);
		}
	}

	protected void AskConfirmRestart()
	{
		string s;

		if(_grid.gameover) {
			s = "Restart?";
		} else {
			s = "Are you sure you want to restart?";
		}

		AskConfirm(s, "Restart", HandleConfirmRestart1P);
	}

	protected void HandleConfirmRestart1P(FSliceButton button)
	{
		HideLosange();

		Main.instance.StartNewGame();
	}

	protected void HandleConfirmRestart2P(FSliceButton button)
	{
		HideLosange();

		Main.instance.StartNewGame();
		GenericProgressData.Instance.currentGameSession.playMode = 1;
	}

	protected void HandleResetTuto(FSliceButton button)
	{
		HideLosange();

		Futile.instance.StartDelayedCallback(AskConfirmResetTuto, 0.25f);
	}

	protected void AskConfirmResetTuto()
	{
		AskConfirm("Do you really want to watch again tutorials?", "Reset tuto", HandleConfirmResetTuto);
	}

	protected void HandleConfirmResetTuto(FSliceButton button)
	{
		HideLosange();

		TutoManager.instance.ResetTutos();
		TutoManager.instance.RequestShowTutoNow(TutoType.GridShow, 0.25f, null, Vector2.zero, null, null, 50f);
	}

	/// <summary>
	/// The action button goes on top and Cancel below. A second action is inserted first only when
	/// both its text and its delegate are given.
	/// </summary>
	protected void AskConfirm(string text, string actionText, FSliceButton.FSliceButtonSignalDelegate action, string actionText1 = null, FSliceButton.FSliceButtonSignalDelegate action1 = null)
	{
		List<FNode> upItems = new List<FNode>() {
			GetMenuButton(actionText, action)
		};

		List<FNode> downItems = new List<FNode>() {
			GetMenuButton("Cancel", HandleCancel)
		};

		if(actionText1 != null && action1 != null) {
			upItems.Insert(0, GetMenuButton(actionText1, action1));
		}

		ShowLosange("losange_menu", null, 0, new LosangePopup(Futile.screen.width, text, upItems, downItems, false));
	}

	protected void HandleCancel(FSliceButton button)
	{
		HideLosange();
	}

	public void HandleGoStatistics(FSliceButton button)
	{
		// Saves before leaving only while the session's died count is zero.
		if(GenericProgressData.Instance.currentGameSession.died == 0) {
			TrySaving();
		}

		Main.instance.FadeToPage(PageType.PageStats, Color.black, 0.25f, true, -1, true, false);
	}

	public void HandleGoCredits(FSliceButton button)
	{
		if(GenericProgressData.Instance.currentGameSession.died == 0) {
			TrySaving();
		}

		Main.instance.FadeToPage(PageType.PageCredits, Color.black, 0.25f, true, -1, true, false);
	}

	protected void PauseFx()
	{
		// A running pulse is destroyed and the sprite reset first, so a new pulse always starts
		// from the rest state.
		if(_pauseFxTween != null) {
			_pauseFxTween.destroy();

			_interfaceButtons[0].sprite.rotation = 0;
			_interfaceButtons[0].sprite.x = 0;
			_interfaceButtons[0].sprite.y = 0;
			_interfaceButtons[0].scale = _interfaceButtons[0].scaleY;
		}

		GoTweenConfig config = new GoTweenConfig();

		config.onComplete(HandlePauseFxDone);

		// Oscillates the pause sprite's scaleX up to 15% above the button's scaleY for 0.4 s.
		config.oscillateFloatProp("scaleX", _interfaceButtons[0].scaleY * 1.15f, 0.4f);

		_pauseFxTween = Go.to(_interfaceButtons[0].sprite, 0.4f, config);
	}

	protected void HandlePauseFxDone(AbstractGoTween tween)
	{
		_pauseFxTween = null;

		_interfaceButtons[0].sprite.rotation = 0;
		_interfaceButtons[0].sprite.x = 0;
		_interfaceButtons[0].sprite.y = 0;
		_interfaceButtons[0].scale = _interfaceButtons[0].scaleY;
	}

	protected void HandlePause(FButton button)
	{
		PauseFx();

		PauseAction();
	}

	protected void PauseAction()
	{
		// After game over, pause shows the end popup again; otherwise it opens the options menu.
		if(_grid.IsGameOver()) {
			GameOver();
		} else {
			Options();
		}
	}

	protected void HandleResetAll(FSliceButton button)
	{
		// Wipes all stored preferences before starting a new game.
		PlayerPrefs.DeleteAll();
		HandleConfirmRestart1P(null);
	}

	protected void HandlePageTest(FSliceButton button)
	{
		Main.instance.FadeToPage(PageType.PageTest);
	}

	protected void HandleLeaderboards(FSliceButton button)
	{
		ShowLeaderboard();
	}

	protected void ShowLeaderboard()
	{
		SocialManager.Instance.ShowLeaderboards();
	}

	protected void RotationLockFx(bool on)
	{
		// Destroys any running shake and resets the stage first, so shakes do not build up.
		if(_rotationLockFxTween != null) {
			_rotationLockFxTween.destroy();

			Futile.stage.rotation = 0;
			Futile.stage.y = 0;
		}

		GoTweenConfig config = new GoTweenConfig();

		config.onComplete(HandleRotationLockFxDone);

		// Locking gives a short 0.3 s shake; unlocking gives a slow 3 s sway.
		if(on) {
			FSoundManager.PlaySound("lock0");
			config.oscillateFloatProp("rotation", 1, 0.1f);
			config.oscillateFloatProp("y", 2, 0.12f);
			_rotationLockFxTween = Go.to(Futile.stage, 0.3f, config);
		} else {
			FSoundManager.PlaySound("unlock0");
			config.oscillateFloatProp("rotation", 1.5f, 1.5f);
			_rotationLockFxTween = Go.to(Futile.stage, 3f, config);
		}
	}

	protected void HandleRotationLockFxDone(AbstractGoTween tween)
	{
		_rotationLockFxTween = null;

		Futile.stage.rotation = 0;
		Futile.stage.y = 0;
	}

	public void HandleRotationLock(FButton button)
	{
		Futile.screen.ToggleLockRotation();

		// The buttons are refreshed before the effect, so the lock icon already shows the new
		// state.
		UpdateInterfaceButtons();

		RotationLockFx(Futile.screen.lockOrientation);
	}

	public void HandleSound(FButton button)
	{
		FSoundManager.isMuted = !FSoundManager.isMuted;

		UpdateInterfaceButtons();

		SoundMuteFx(FSoundManager.isMuted);
	}

	protected void SoundMuteFx(bool on)
	{
		if(_soundMuteFxTween != null) {
			_soundMuteFxTween.destroy();

			// Resets the sprite so a new effect starts from rest.
			_interfaceButtons[1].sprite.x = 0;
			_interfaceButtons[1].sprite.y = 0;
			_interfaceButtons[1].sprite.rotation = 0;
		}

		GoTweenConfig config = new GoTweenConfig();

		config.onComplete(HandleSoundMuteFxDone);

		// The parameter means muted: muting shakes the icon silently, while unmuting plays two
		// sounds, audible because isMuted is already false, and wiggles the icon sideways.
		if(on) {
			config.oscillateFloatProp("rotation", 5, 0.1f);
			config.oscillateFloatProp("y", 4, 0.12f);
			_soundMuteFxTween = Go.to(_interfaceButtons[1].sprite, 0.3f, config);
		} else {
			FSoundManager.PlaySound("menu0");
			FSoundManager.PlaySound("soundon0");
			config.oscillateFloatProp("x", 4, 0.5f);
			_soundMuteFxTween = Go.to(_interfaceButtons[1].sprite, 0.75f, config);
		}
	}

	protected void HandleSoundMuteFxDone(AbstractGoTween tween)
	{
		_soundMuteFxTween = null;

		_interfaceButtons[1].sprite.x = 0;
		_interfaceButtons[1].sprite.y = 0;
		_interfaceButtons[1].sprite.rotation = 0;
	}

	public void HandleContactLegendaryWeapon(FSliceButton button)
	{
		// Builds a mailto link with an encoded subject, a literal 1 after "v", and the shared
		// body, then hands it to the OS.
		Application.OpenURL("mailto:feedback@studio.example?Subject=BoneSwiper%20v" + 1 + "%20legendary%20weapon&Body=" + legendaryBody);
	}

	public void HandleContactLegendaryShield(FSliceButton button)
	{
		Application.OpenURL("mailto:feedback@studio.example?Subject=BoneSwiper%20v" + 1 + "%20legendary%20shield&Body=" + legendaryBody);
	}

	public void HandleContactLegendaryFood(FSliceButton button)
	{
		Application.OpenURL("mailto:feedback@studio.example?Subject=BoneSwiper%20v" + 1 + "%20legendary%20potion&Body=" + legendaryBody);
	}

	public virtual bool HandleSingleTouchBegan(FTouch touch)
	{
		// Touches are refused while ads capture them or the popup is animating. After game over
		// with no popup, the first touch shows the end screen instead of starting a swipe.
		if(MyAdsManager.Instance.CatchesTouches()) {
			return false;
		}

		if(_losangeTween != null) {
			return false;
		}

		if(_grid != null && _grid.gameover && _losangePopup == null) {
			FSoundManager.PlaySound("menu0");

			GameOver();
			return false;
		}

		// The edge dead zone is 5% of the shorter side, capped at 10. A 320x480 screen gives 16,
		// capped to 10; a shorter side of 160 gives 8.
		float m = Mathf.Min(Futile.screen.width, Futile.screen.height);
		float b = m * 0.05f;
		if(b > 10f) {
			b = 10f;
		}

		if(touch.position.x > Futile.screen.halfWidth - b) {
			return false;
		}

		if(touch.position.x < -Futile.screen.halfWidth + b) {
			return false;
		}

		if(touch.position.y > Futile.screen.halfHeight - b) {
			return false;
		}

		if(touch.position.y < -Futile.screen.halfHeight + b) {
			return false;
		}

		// Only accepted touches reach this point and record their start.
		touchStartPos = touch.position;
		touchDown = true;

		return true;
	}

	public virtual void HandleSingleTouchMoved(FTouch touch)
	{
		if(!touchDown) {
			return;
		}

		if(_losangePopup != null) {
			return;
		}

		if(ContextualPopupManager.Instance.IsABubbleDisplayed()) {
			return;
		}

		if(PopupManager.Instance.IsAPopupDisplayed()) {
			return;
		}

		// The dominant axis picks the direction, and equal magnitudes count as vertical. A drag of
		// (25, -10) is horizontal and passes 20, so it swipes right. Clearing touchDown limits
		// each touch to one swipe.
		Vector2 p = touch.position - touchStartPos;
		if(Mathf.Abs(p.x) > Mathf.Abs(p.y)) {
			if(p.x < 0) {
				if(p.x < -MIN_SWIPE_DIST) {
					_grid.SwipeLeft();
					touchDown = false;
				}
			} else {
				if(p.x > MIN_SWIPE_DIST) {
					_grid.SwipeRight();
					touchDown = false;
				}
			}
		} else {
			if(p.y < 0) {
				if(p.y < -MIN_SWIPE_DIST) {
					_grid.SwipeDown();
					touchDown = false;
				}
			} else {
				if(p.y > MIN_SWIPE_DIST) {
					_grid.SwipeUp();
					touchDown = false;
				}
			}
		}
	}

	public virtual void HandleSingleTouchEnded(FTouch touch)
	{
		// Read before clearing, so the state is reset even when an early return follows.
		bool touchDown = this.touchDown;
		this.touchDown = false;

		if(_losangeTween != null) {
			return;
		}

		if(ContextualPopupManager.Instance.IsABubbleDisplayed()) {
			return;
		}

		if(PopupManager.Instance.IsAPopupDisplayed()) {
			return;
		}

		// Only touches that never became swipes tap the background.
		if(touchDown) {
			_gridBg.Tap(touch);
		}
	}

	public virtual void HandleSingleTouchCanceled(FTouch touch)
	{
		this.touchDown = false;
	}

	/// <summary>
	/// The same gates the touch handlers use; keyboard swipes check this before acting.
	/// </summary>
	public bool CanSwipe()
	{
		if(_losangeTween != null) {
			return false;
		}

		if(_losangePopup != null) {
			return false;
		}

		if(ContextualPopupManager.Instance.IsABubbleDisplayed()) {
			return false;
		}

		if(PopupManager.Instance.IsAPopupDisplayed()) {
			return false;
		}

		return true;
	}

	override protected void HandleUpdate()
	{
		frameCount++;

		CheckKeyboard();
	}

	protected override void CheckKeyboard()
	{
		// The else-if chain allows at most one swipe per frame, in the order left, right, up,
		// down.
		if(CanSwipe()) {
			if(Input.GetKeyDown(KeyCode.LeftArrow)) {
				_grid.SwipeLeft();
			} else if(Input.GetKeyDown(KeyCode.RightArrow)) {
				_grid.SwipeRight();
			} else if(Input.GetKeyDown(KeyCode.UpArrow)) {
				_grid.SwipeUp();
			} else if(Input.GetKeyDown(KeyCode.DownArrow)) {
				_grid.SwipeDown();
			}
		}

		// Any non-mouse key acts as a dismiss. A pending turn swallows it, a contextual bubble
		// that agrees to hide consumes it, and otherwise a fully shown popup is hidden.
		if(Input.anyKeyDown
			&& !Input.GetKeyDown(KeyCode.Mouse0) && !Input.GetKeyDown(KeyCode.Mouse1) && !Input.GetKeyDown(KeyCode.Mouse2) && !Input.GetKeyDown(KeyCode.Mouse3)) {
			if(_grid.TurnPending()) {
				return;
			}

			if(ContextualPopupManager.Instance.HideIfMinimumDisplayDuration()) {
				return;
			}

			if(_losangePopup != null && _losangeTween == null) {
				HideLosange();
				return;
			}
		}

		// Reached only when no return above fired, so Escape first dismisses a bubble or popup, or
		// is ignored during a pending turn.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}

	public void StartOfTurn()
	{

	}

	public void EndOfTurn(int inc = 1)
	{

	}

	public bool Warning(int lvl, bool peace, float ratio)
	{
		// The caller's ratio is replaced by 0, so the background always receives 0.
		ratio = 0;

		return _gridBg.Warning(lvl, peace, ratio);
	}

	public void SetKills(int k)
	{
		_gridBg.SetKills(k);
	}

	public void SetDayNight(bool day, float ratio)
	{
		_gridBg.SetDayNight(day, ratio, true);
	}

	protected void UpdateInterfaceButtons()
	{
		// The suffix is always "_night"; only the tint changes between peace and war.
		string s = "_night";

		foreach(FButton fButton in _interfaceButtons) {
			if(_peaceTime) {
				fButton.SetColors(COLOR_BTN_ON_NIGHT, COLOR_BTN_OFF_NIGHT);
			} else {
				fButton.SetColors(COLOR_BTN_ON_DAY, COLOR_BTN_OFF_DAY);
			}
		}

		_interfaceButtons[0].SetElements("pictos/pause" + s, "pictos/pause" + s, null);

		if(FSoundManager.isMuted) {
			_interfaceButtons[1].SetElements("pictos/sound_off" + s, "pictos/sound_off" + s, null);
		} else {
			_interfaceButtons[1].SetElements("pictos/sound_on" + s, "pictos/sound_on" + s, null);
		}

		if(_interfaceButtons.Count > 2) {
			// The lock icon's prefix follows the orientation. Portrait and locked gives
			// "pictos/vlock_on_night".
			string h = Main.instance.IsPortrait() ? "v" : "h";

			if(!Futile.screen.lockOrientation) {
				_interfaceButtons[2].SetElements("pictos/" + h + "lock_off" + s, "pictos/" + h + "lock_off" + s, null);
			} else {
				_interfaceButtons[2].SetElements("pictos/" + h + "lock_on" + s, "pictos/" + h + "lock_on" + s, null);
			}
		}
	}

	public void PeaceTime(bool animated = true)
	{
		_peaceTime = true;

		UpdateInterfaceButtons();

		// The animated switch fades the backdrop and shows the "newday" popup, whose hide calls
		// grid.PeaceTimePanelDone. The shadow returns 0.5 s later in PeaceTimeSound.
		if(animated) {
			FxUtils.FadeColorTo(_bg, BG_DAY_COLOR, 0.5f, false);
			ShowLosange("newday", _grid.PeaceTimePanelDone, 0.5f);

			Futile.instance.StartDelayedCallback(PeaceTimeSound, 0.5f);
		} else {
			_bg.color = BG_DAY_COLOR;

			// The parent check prevents adding the shadow twice.
			if(lightSourceShadow.container == null) {
				_lightShwadowContainer.AddChild(lightSourceShadow);
			}
		}

		_gridBg.Day();
	}

	protected void PeaceTimeSound()
	{
		FSoundManager.PlaySound("doorlock0");

		if(lightSourceShadow.container == null) {
			_lightShwadowContainer.AddChild(lightSourceShadow);
		}
	}

	public void WarTime(bool animated = true)
	{
		_peaceTime = false;

		UpdateInterfaceButtons();

		// Mirrors PeaceTime: after the "newnight" popup hides, grid.WarTimePanelDone runs, and the
		// shadow is removed after 0.5 s.
		if(animated) {
			FxUtils.FadeColorTo(_bg, BG_NIGHT_COLOR, 0.5f, false);
			ShowLosange("newnight", _grid.WarTimePanelDone, 0.5f);

			Futile.instance.StartDelayedCallback(WarTimeSound, 0.5f);
		} else {
			_bg.color = BG_NIGHT_COLOR;
			lightSourceShadow.RemoveFromContainer();
		}

		_gridBg.Night();
	}

	protected void WarTimeSound()
	{
		FSoundManager.PlaySound("wartimeintro0");

		lightSourceShadow.RemoveFromContainer();
	}

	public bool ShowInfoStack(string txt)
	{
		return ShowInfoStack(txt, 0);
	}

	public bool ShowInfoStack(string txt, float delay)
	{
		// Returns whether the text was queued; it is false while canShowInfoStack is off.
		if(canShowInfoStack) {
			_infoStack.Show(txt, delay);

			return true;
		}

		return false;
	}

	public void Thunder()
	{

	}

	public void Weather(WeatherType weather)
	{

	}

	public void Dungeon(bool b)
	{

	}

	public void UpdateDayProgress()
	{

	}

	public void TrySaving()
	{
		GenericProgressData.Instance.FlushPlayDuration();
		GenericProgressData.Instance.Save();

		// An immediate save makes any pending deferred save redundant.
		CancelSaveWithDelay();

		if(_grid == null) {
			return;
		}

		// The session is saved only when a grid exists and reports that it can be saved; global
		// progress is saved either way.
		if(_grid.CanSave()) {
			GenericProgressData.Instance.currentGameSession.Save(_grid);
		}
	}

	public void CancelSaveWithDelay()
	{
		if(_saveDelayedCallback != null) {
			// When the engine instance is gone, the handle is still forgotten without stopping the
			// call.
			if(Futile.instance != null) {
				Futile.instance.StopDelayedCall(_saveDelayedCallback);
			}
			_saveDelayedCallback = null;
		}
	}

	public void SaveWithDelay()
	{
		// Each call restarts the 5 s timer, so a burst of calls saves once, 5 s after the last
		// one.
		CancelSaveWithDelay();
		_saveDelayedCallback = Futile.instance.StartDelayedCallback(HandleSave, 5f);
	}

	protected void HandleSave()
	{
		TrySaving();
	}

	public FNode GetKillCounterNode()
	{
		return _gridBg.GetKillNode();
	}

	public FNode GetDayNightNode()
	{
		return _gridBg.GetDayNightNode();
	}

	public bool IsLosangeShown()
	{
		return _losangePopup != null;
	}

	protected void HandleTap(Veil veil)
	{
		FSoundManager.PlaySound("menu0");

		HideLosange();
	}

	public void ShowLosange(string elementName, Action overAction, float delay = 0.5f, LosangePopup losangePopupOverlay = null)
	{
		// No popups appear in rewind mode.
		if(rewindMode) {
			return;
		}

		// Any current popup is dropped at once without a hide animation. _losangeOverAction is
		// overwritten below, so the dropped popup's callback never runs.
		if(_losangeTween != null) {
			_losangeTween.destroy();
		}

		if(_losangePopup != null) {
			_losangePopup.RemoveFromContainer();
		}

		if(_losangeOverlayTween != null) {
			_losangeOverlayTween.destroy();
		}

		if(_losangePopupOverlay != null) {
			_losangePopupOverlay.RemoveFromContainer();
		}

		if(_veil == null) {
			_veil = new Veil(0.3f);
			_veil.tappedAction = HandleTap;
		}

		_veil.RemoveFromContainer();
		AddChild(_veil);
		// The veil becomes tappable 0.25 s after the popup starts growing; a tap hides the popup.
		_veil.ForceActivateTapOutside(delay + 0.25f);

		// Target diagonal: the distance between the score and light-source positions plus the
		// diamond size. The sprite is rotated -45 degrees, so its texture diagonal is scaled to
		// this. A 100x100 texture gives h ≈ 141.4, and a size of 283 gives a scale of 2.0.
		float size = (_gridBg.GetScoreGlobalPos() - _gridBg.GetLightSourceGlobalPos()).magnitude + _gridBg.GetLosangesSize();

		_losangeOverAction = overAction;
		_losangePopup = new FSprite(elementName);
		_losangePopup.rotation = -45;

		float h = Mathf.Sqrt(_losangePopup.textureRect.width * _losangePopup.textureRect.width + _losangePopup.textureRect.height * _losangePopup.textureRect.height);

		AddChild(_losangePopup);
		// Starts small and transparent at the light source, then grows toward the background
		// centre with a BackOut ease.
		_losangePopup.scale = _gridBg.GetLosangesSize() / h;
		_losangePopup.alpha = 0;
		_losangePopup.SetPosition(_gridBg.GetLightSourceGlobalPos());

		float sc = size / h;
		GoTweenConfig config = new GoTweenConfig();
		config.floatProp("alpha", 1, false).floatProp("x", _gridBg.x, false).floatProp("y", _gridBg.y, false);
		config.floatProp("scale", sc, false);
		config.onComplete(HandleLosangeShown);
		config.delay = delay;
		config.setEaseType(GoEaseType.BackOut);
		_losangeTween = Go.to(_losangePopup, 0.25f, config);

		_losangePopupOverlay = losangePopupOverlay;
		if(_losangePopupOverlay != null) {
			AddChild(_losangePopupOverlay);
			_losangePopupOverlay.SetPosition(_gridBg.GetLightSourceGlobalPos());
			_losangePopupOverlay.alpha = 0;
			_losangePopupOverlay.diagonalSize = size;
			// diagonalSize is already at full size, so the overlay starts scaled down to the
			// diamond size and tweens to scale 1.
			_losangePopupOverlay.scale = _gridBg.GetLosangesSize() / _losangePopupOverlay.width;

			config = new GoTweenConfig();
			config.floatProp("alpha", 1, false).floatProp("x", _gridBg.x, false).floatProp("y", _gridBg.y, false);
			config.floatProp("scale", 1, false);
			config.onComplete(HandleLosangeOverlayShown);
			config.delay = delay;
			config.setEaseType(GoEaseType.BackOut);
			_losangeOverlayTween = Go.to(_losangePopupOverlay, 0.25f, config);
		}
	}

	protected void HandleLosangeShown(AbstractGoTween tween)
	{
		// Clearing the tween lets input through again.
		_losangeTween = null;
	}

	protected void HandleLosangeOverlayShown(AbstractGoTween tween)
	{
		_losangeOverlayTween = null;
	}

	protected void HideLosange()
	{
		if(_losangePopup != null) {
			if(_losangeTween != null) {
				_losangeTween.destroy();
			}

			float h = Mathf.Sqrt(_losangePopup.textureRect.width * _losangePopup.textureRect.width + _losangePopup.textureRect.height * _losangePopup.textureRect.height);

			GoTweenConfig config = new GoTweenConfig();
			// Shrinks back into the light source over 0.17 s. The field is nulled at once, so
			// IsLosangeShown is false immediately, while the running tween still blocks touches
			// until HandleLosangeHidden.
			config.floatProp("alpha", 0, false).floatProp("x", _gridBg.GetLightSourceGlobalPos().x, false).floatProp("y", _gridBg.GetLightSourceGlobalPos().y, false);
			config.floatProp("scale", _gridBg.GetLosangesSize() / h, false);
			config.onComplete(HandleLosangeHidden);
			config.setEaseType(GoEaseType.SineOut);
			_losangeTween = Go.to(_losangePopup, 0.17f, config);

			_losangePopup = null;
		}

		if(_losangePopupOverlay != null) {
			if(_losangeOverlayTween != null) {
				_losangeOverlayTween.destroy();
			}

			GoTweenConfig config = new GoTweenConfig();
			config.floatProp("alpha", 0, false).floatProp("x", _gridBg.GetLightSourceGlobalPos().x, false).floatProp("y", _gridBg.GetLightSourceGlobalPos().y, false);
			config.floatProp("scale", _gridBg.GetLosangesSize() / _losangePopupOverlay.width, false);
			config.onComplete(HandleLosangeOverlayHidden);
			config.setEaseType(GoEaseType.SineOut);
			_losangeOverlayTween = Go.to(_losangePopupOverlay, 0.17f, config);

			_losangePopupOverlay = null;
		}

		if(_veil != null) {
			_veil.RemoveFromContainer();
		}
	}

	protected void HandleLosangeHidden(AbstractGoTween tween)
	{
		_losangeTween = null;

		((tween as GoTween).target as FNode).RemoveFromContainer();

		// Runs after the sprite is removed and is cleared afterwards, so the callback fires only
		// once per popup.
		if(_losangeOverAction != null) {
			_losangeOverAction();
			_losangeOverAction = null;
		}
	}

	protected void HandleLosangeOverlayHidden(AbstractGoTween tween)
	{
		// The overlay field was already nulled by HideLosange, so its node is reached through the
		// tween's target.
		_losangeOverlayTween = null;

		((tween as GoTween).target as FNode).RemoveFromContainer();
	}
}
