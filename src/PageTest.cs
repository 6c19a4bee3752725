/*
 * Builds a demo page whose Start lays down a click-draw container, a particle system, the
 * post-processing test and a back button, and whose many Test* methods each set up one isolated
 * feature demo. Touch and screen-resize callbacks are registered when the page joins the stage and
 * unregistered when it leaves, so the two handlers must stay paired. Taps reach tests through one
 * shared delegate, _clickAction: whichever Test* method ran last assigns it, and HandleMultiTouch
 * invokes it once per finger lift. Several click tests create their nodes lazily on the first tap
 * and keep them in fields for later taps. HandleUpdate only advances the static frame counter.
 */
using System;
using System.Collections.Generic;	
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Pooling;



/// <summary>
/// Implementing FMultiTouchableInterface lets the touch manager deliver touches to HandleMultiTouch
/// once HandleAddedToStage has registered this page.
/// </summary>
public class PageTest : Page, FMultiTouchableInterface
{
	// Values that can be altered by test code
	public static int frameCount = 0;
	
	/// <summary>
	/// Holds only the ClickContainerTest node, which is cleared and replaced on every tap of that
	/// test; it is the first child added in Start.
	/// </summary>
	protected FContainer _clickDraws;
	/// <summary>
	/// Single tap handler shared by all click-driven tests; assigning a new one silently replaces
	/// the previous test's behaviour, and null means taps do nothing.
	/// </summary>
	private System.Action<Vector2> _clickAction;
	
	private FSprite _postProBg;
	/// <summary>
	/// Suffix of the next TestPostProcessingAction method to call by name; it grows after each
	/// successful call and wraps to 0 when no method with that suffix exists, so taps cycle 0, 1,
	/// 2, 0, and so on.
	/// </summary>
	private int _actionTestPostProcessingActionIndex;
	
	
	/// <summary>
	/// Null until TestPool runs; created there with 30 as the first constructor argument.
	/// </summary>
	protected Pool<FSprite> _spritePool;
	protected Pool<FMatchSprite> _matchSpritePool;
	
	
	/// <summary>
	/// The four quadrant sprites of the orientation test; all are assigned together in
	/// TestOrientation, so TestOrientationResize checks only this first one to know whether the
	/// test is active.
	/// </summary>
	private FSprite _orientationSprite0;
	private FSprite _orientationSprite1;
	private FSprite _orientationSprite2;
	private FSprite _orientationSprite3;

	/// <summary>
	/// Every layer built by TestFEndlessScroll, kept so that one tap can scroll them all together.
	/// </summary>
	private List<FEndlessScroll> _endlessScrollBgs;
	
	/// <summary>
	/// Created on the first info-stack tap and reused afterwards; _infoStackCount numbers each
	/// message starting at 0.
	/// </summary>
	protected FInfoStack _infoStack;
	protected int _infoStackCount;
	/// <summary>
	/// Created on the first tap of the shake test and reused, so repeated taps re-tween the same
	/// sprite.
	/// </summary>
	private FSprite _goKitSprite;
	
	/// <summary>
	/// Created lazily on the first speech-bubble tap and then only resized and re-pointed.
	/// </summary>
	protected FSpeechBubble _bubble;
	/// <summary>
	/// Both bouquets are created together on the first sun-rays tap, so a null _bouquet0 also means
	/// _bouquet1 is null.
	/// </summary>
	protected FSunRaysBouquet _bouquet0;
	protected FSunRaysBouquet _bouquet1;
	

	// NOTE: adding the touch manager might be better put in a common subclass
	public override void HandleAddedToStage ()
	{
		// Must be undone in HandleRemovedFromStage; without that the touch manager would keep
		// calling HandleMultiTouch on a page that has left the stage.
		Futile.touchManager.AddMultiTouchTarget(this);
		// The matching unsubscription sits in HandleRemovedFromStage, which keeps resize events
		// from reaching a detached page.
		Futile.screen.SignalResize += HandleResize;
		
		base.HandleAddedToStage ();
	}
		
	public override void HandleRemovedFromStage ()
	{
		// Mirrors the registrations made in HandleAddedToStage, in the same order.
		Futile.touchManager.RemoveMultiTouchTarget(this);
		Futile.screen.SignalResize -= HandleResize;
		
		base.HandleRemovedFromStage ();
	}
	
	public override void Start ()
	{
		// Added as the first child, before the particles and every test node.
		_clickDraws = new FContainer();
		AddChild(_clickDraws);

		// Create particle system
		_particles = new FParticleSystem(Config.PARTICLES_MAX);
		// The particle system is sized by Config.PARTICLES_MAX.
		AddChild(_particles);

		// ------------------------------------------

		TestPostProcessingFx();
		
		// ------------------------------------------
		
		FSliceButton backButton = PageGame.GetMenuButton("BACK", HandleBackGame) as FSliceButton;
		// Offsets the button center by half its scaled size from the right edge. Example: screen
		// width 1024 gives halfWidth 512, and a 200-wide button at scale 1 gets x = 512 - 100 =
		// 412, which puts its right side at 512 with a centered anchor.
		backButton.x = Futile.screen.halfWidth - backButton.width * backButton.scale * 0.5f;
		// Same offset from the bottom edge: with halfHeight 384 and height 80 at scale 1, y = -384
		// + 40 = -344.
		backButton.y = -Futile.screen.halfHeight + backButton.height * backButton.scale * 0.5f;
		AddChild(backButton);
		
		Main.PageEventLog("pagetest");
    }
	
	
	/// <summary>
	/// Invoked by the BACK button and fades to the title page.
	/// </summary>
	protected void HandleBackGame (FSliceButton button)
	{
		Main.instance.FadeToPage(PageType.PageTitle);
	}
	
	
	// ---------------------------------------------------------------------------------------------
	
	protected void TestPostProcessingFx()
	{
		// The null check keeps repeated calls from stacking a second background.
		if (_postProBg == null)
		{
			_postProBg = new FSprite("Images/colorgrid");
			_postProBg.scale = 2f;
			AddChild(_postProBg);
		}
		
		// From now on, each tap runs the next post-processing effect at the touch position.
		_clickAction = TestPostProcessingFxClickAction;
	}
	
	// Example of post processor shader using WaveExploPostProcessing
	public void TestPostProcessingAction0(object o)
	{
		// Unboxes the Vector2 that TestPostProcessingFxClickAction packed into the reflection
		// argument array; any other argument type throws InvalidCastException.
		Vector2 clickFxPos = (Vector2) o;
		WaveExploPostProcessing.Get().StartIt(clickFxPos, 0.07f, 0.6f, 0.75f);	
	}

	// Example of post processor shader using ImpactPostProcessing
	public void TestPostProcessingAction1(object o)
	{
		Vector2 clickFxPos = (Vector2) o;
		ImpactPostProcessing.Get().StartIt(clickFxPos, 0.04f, 0.5f);	
	}

	// Example of post processor shader using DistortionPostProcessing
	public void TestPostProcessingAction2(object o)
	{
		Vector2 clickFxPos = (Vector2) o;
		DistortionPostProcessing.Get().StartIt(clickFxPos, 0.04f, 0.5f, 0.2f);	
	}
	
	/// <summary>
	/// Looks up the action by building its name from the index, then invokes it with the touch
	/// position.
	/// </summary>
	protected void TestPostProcessingFxClickAction(Vector2 touch)
	{
		// GetType returns the runtime type, so a subclass that declares more public
		// TestPostProcessingAction methods extends the cycle without any change here.
		Type thisType = this.GetType();
		// Type.GetMethod(string) finds only public methods, so the action methods must stay
		// public, and two overloads sharing one name would throw AmbiguousMatchException.
		MethodInfo theMethod = thisType.GetMethod("TestPostProcessingAction" + _actionTestPostProcessingActionIndex);
		// Past the last action the index wraps. Example: after Action2 runs the index becomes 3,
		// no TestPostProcessingAction3 exists, so it resets to 0 and Action0 runs.
		if (theMethod == null)
		{
			_actionTestPostProcessingActionIndex = 0;
			theMethod = thisType.GetMethod("TestPostProcessingAction" + _actionTestPostProcessingActionIndex);
		}
		
		// If even Action0 cannot be found, nothing is invoked and the index stays at 0.
		if (theMethod != null)
		{
		    // Invoke takes its arguments as object[], which boxes the Vector2; the action methods
		    // unbox it again.
		    object[] parametersArray = new object[]{ touch };
		    theMethod.Invoke(this, parametersArray);
			
			// The index advances only after Invoke returns; if the invoked method throws, Invoke
			// wraps the exception and the same action is tried again on the next tap.
			_actionTestPostProcessingActionIndex++;
		}
	}

	
	// ---------------------------------------------------------------------------------------------

	protected void TestContextualPopups()
	{
		FSprite o = new FSprite("Futile_White");
		AddChild(o);
		GoTweenConfig config = new GoTweenConfig();
		config.oscillateFloatProp("x", 100.0f, 2f, true);
		config.oscillateFloatProp("y", 100.0f, 1.7f, true);
		// A duration of 1000000 seconds (about 11.6 days) keeps the oscillation running for the
		// whole session.
		Go.to(o, 1000000.0f, config);
		// The popup's screen position comes from the sprite's local origin converted to global
		// coordinates at the moment of the call, and the sprite itself is also passed in.
		ContextualPopupManager.Instance.Show("Test<br/><style text-scale='0.75'>test follow node</style>", 300, 
		       o.LocalToGlobal(Vector2.zero),
		       null,
		      o, true, 30, null, 0, 0, 1);
	}
	
	protected void TestDizzyStars()
	{
		DizzyStars dizzyStars = new DizzyStars(6);
		AddChild(dizzyStars);
		dizzyStars.Start(100, 1f, 0.25f, true);
	}
	
	protected void TestTrail()
	{
		FSprite o = new FSprite("heros/magicianjp0");
		AddChild(o);
		GoTweenConfig config = new GoTweenConfig();
		config.oscillateFloatProp("x", 100.0f, 2f, true);
		config.oscillateFloatProp("y", 100.0f, 1.7f, true);
		Go.to(o, 1000000.0f, config);
		o.scale = 2f;
		// The trail is built from the moving sprite and ten integers, 5 to 50 in steps of 5.
		FSpriteTrail<SpriteCursor2D> trail = new FSpriteTrail<SpriteCursor2D>(o, new List<int>(new int[]{ 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 }));
		trail.FadeIn(0.5f);
	}

	protected void TestFTimer()
	{
        FTimer timer = new FTimer("helvetica48", Config.textParams, 40f);
        // The time is set before the countdown starts and before the timer joins the display list.
        timer.seconds = 10.5f;
        timer.CountDownGo();
                
        AddChild(timer);
	}
	
	/// <summary>
	/// Draws a backdrop, then the same sprite twice at x -70 and +70, and only the right copy gets
	/// the shader, so the two can be compared; the glow and blur tests follow the same layout.
	/// </summary>
	protected void TestShader(FShader shader)
	{
		FSprite o = new FSprite("Images/mur");
		AddChild(o);
		
		o = new FSprite("heros/magicianjp0");
		AddChild(o);
		o.x -= 70;
		o.scale = 2f;
		
		o = new FSprite("heros/magicianjp0");
		o.shader = shader;
		AddChild(o);
		o.x += 70;
		o.scale = 2f;	
	}

	// Hole shader test
	protected void TestHoleShader()
	{
		FSprite o = new FSprite("Images/mur");
		o.shader = FShader.AdditiveColor;
		o.color = new Color(0.1f, 0.1f, 0.1f);
		o.scale = 1f;
		AddChild(o);
		
		// The bound is 1, so the body runs once with i = 0 and the sprite sits at x = -100.
		for (int i = 0; i < 1; i++)
		{
			FSprite sprite = new FSprite("Images/colorgrid");
			sprite.scaleX = 1f;
			sprite.scaleY = 1f;
			sprite.color = Color.red;
			sprite.y = 0f;
			sprite.x = -100f + (2 * i);

			AddChild(sprite);
			
			GoTweenConfig config = new GoTweenConfig().oscillateFloatProp("rotation", 90f, 1.5f);
			Go.to(sprite, 1000000, config);
			
			FSprite ball = new FSprite("sun");
			ball.scaleX = 2f;
			ball.scaleY = 2f;
			// The ball stays invisible; it is used only as hole 0 of the shader, and its tweened y
			// and rotation move the hole.
			ball.alpha = 0.0f;
			ball.y = 0f;
			ball.x = sprite.x;
			AddChild(ball);
			
			FSpriteHolesShader fshader = new FSpriteHolesShader();
			fshader.SetHole0(ball);
			// The ball is tweened below, so the shader is asked to refresh hole 0 every frame
			// rather than keep its first position.
			fshader.UpdateEveryFrameHole0(true);
			
			config = new GoTweenConfig().oscillateFloatProp("y", 120f, 5.5f);
			Go.to(ball, 1000000, config);
			
			config = new GoTweenConfig().oscillateFloatProp("rotation", 180f, 10.5f);
			Go.to(ball, 1000000, config);
				
			// The shader is assigned only after its hole is configured.
			sprite.shader = fshader;
		}
	}

	// Glow shader test
	protected void TestGlowShader()
	{
		FShader shader = new FGlowShader(0.001f, new Color(1f, 0f, 0f, 0f));
		
		FSprite o = new FSprite("Images/mur");
		AddChild(o);
		
		o = new FSprite("food0");
		AddChild(o);
		o.x -= 70;
		o.scale = 1f;
				
		o = new FSprite("food0");
		o.shader = shader;
		AddChild(o);
		o.x += 70;
		o.scale = 1f;

		GoTweenConfig config = new GoTweenConfig();
		config.oscillateFloatProp("glowAmount", 0.005f, 5f);
		config.oscillateColorProp("glowColor", new Color(1f, 1f, 0f, 0f), 1.5f);
		// The tween targets the shader object rather than the sprite, so glowAmount and glowColor
		// must be properties of the shader type; GoKit resolves these names at runtime.
		Go.to(o.shader, 1000000, config);	
	}
	
	// Blur shader test
	protected void TestBlurShader()
	{
		FShader shader = new FBlurShader(0.003f);
		
		FSprite o = new FSprite("heros/maxence");
		AddChild(o);
		o.x -= 70;
		o.scale = 2f;
		
		o = new FSprite("heros/maxence");
		o.shader = shader;
		AddChild(o);
		o.x += 70;
		o.scale = 2f;		
		
		GoTweenConfig config = new GoTweenConfig().oscillateFloatProp("blurAmount", 0.005f, 0.5f);
		// As in the glow test, blurAmount is tweened on the shader, not on the sprite.
		Go.to(o.shader, 1000000, config);	
	}
	
	// Sprite animation test
	protected void TestAnimatabeSprite()
	{
		FSprite background = new FSprite("Futile_White");
		// Scales the white texture to fill the screen whatever its pixel size. Example: a
		// 1024-wide screen and a 16-pixel texture give scaleX = 64.
		background.scaleX = Futile.screen.width / background.textureRect.width;
		background.scaleY = Futile.screen.height / background.textureRect.height;
		AddChild(background);
		
		FAnimatableSprite lSprite = new FAnimatableSprite("Anim-logo_0024_Image-12", "Animations/title");
		AddChild(lSprite);
		// The sprite starts transparent and fades in over 0.5, the same delay after which
		// DelayedRunAnimation starts the idle animation.
		lSprite.alpha = 0f;
		FxUtils.FadeIn(lSprite, 0.5f);
		
		Futile.instance.StartDelayedCallback(DelayedRunAnimation, lSprite, 0.5f);
	}
	
	protected void DelayedRunAnimation(object o)
	{
		// With `as`, a non-FAnimatableSprite argument gives null and the next line throws
		// NullReferenceException.
		FAnimatableSprite sprite = o as FAnimatableSprite;
		sprite.RunAnimation("idle", false);
	}
	
	// Three bands sprite test
	protected void TestThreeBandsSprite()
	{
		FHorizontlaThreeBandsSprite lSprite = new FHorizontlaThreeBandsSprite("par_gauche", "par_milieu", "par_droit", 400f);
		AddChild(lSprite);
	}
	
	// Blink test
	protected void TestBlink()
	{
		FSprite lSprite = new FSprite("Futile_White");
		AddChild(lSprite);
		// A duration of 1000000000 keeps the sprite blinking for the whole session.
		BlinkUtil.Go(lSprite, 1000000000f, 0.25f, 0.8f);
	}
	
	
	// Pool system test
	protected void TestPool()
	{
		// The lambda is the pool's factory; each call creates a new white sprite.
		_spritePool = new Pool<FSprite>(30, (p) => { return new FSprite("Futile_White"); });
		
		// Runs an acquire, release, acquire cycle on the same pool, giving the second sprite a y
		// of 100 so both can be seen.
		FSprite lSprite = _spritePool.Acquire();
		lSprite.color = new Color(1f, 0f, 0f);
		AddChild(lSprite);

		_spritePool.Release(lSprite);
		
		lSprite = _spritePool.Acquire();
		lSprite.y = 100f;
		AddChild(lSprite);


		// The factory is the static method group FMatchSprite.NewPooledFMatchSprite instead of a
		// lambda.
		_matchSpritePool = new Pool<FMatchSprite>(30, FMatchSprite.NewPooledFMatchSprite);
		
		FMatchSprite lMatchSprite = _matchSpritePool.Acquire();
		lMatchSprite.SetElementByName("bois_bg");

		// Passes eight independent random booleans, one per border flag.
		lMatchSprite.SetBorders((RXRandom.Range(0, 100) < 50), (RXRandom.Range(0, 100) < 50), (RXRandom.Range(0, 100) < 50), (RXRandom.Range(0, 100) < 50),
						  (RXRandom.Range(0, 100) < 50), (RXRandom.Range(0, 100) < 50), (RXRandom.Range(0, 100) < 50), (RXRandom.Range(0, 100) < 50));
		
		AddChild(lMatchSprite);
		// The sprite is removed from the display list before Release hands it back to its pool.
		RemoveChild(lMatchSprite);

		lMatchSprite.Release();
	}

	/// <summary>
	/// Returns at once when HandleResizeCheck reports nothing to do; otherwise it logs the new and
	/// old sizes and lays out the orientation sprites after a delay of 10.
	/// </summary>
	override public void HandleResize(bool wasOrientationChange)
	{
		if (!HandleResizeCheck()) return;
		
		Debug.Log("HandleResize screenSize=" + Futile.screen.width + "x" + Futile.screen.height + " old=" + oldWidth + "x" + oldHeight);

		// Let Unity do a resize first
		Futile.instance.StartDelayedCallback(TestOrientationResize, 10f);
	}
	
	// Orientation test
	protected void TestOrientationResize()
	{
		// https://github.com/prime31/Futile/issues/132
		if (_orientationSprite0 != null)
		{
			// Each quadrant sprite is scaled to half the screen in each direction and centered a
			// quarter-screen from the origin. Example: on a 1024x768 screen halfWidth is 512 and
			// halfHeight is 384, so this sprite spans 512x384 centered at (-256, 192), the
			// top-left quadrant.
			_orientationSprite0.scaleX = Futile.screen.halfWidth / _orientationSprite0.textureRect.width;
			_orientationSprite0.scaleY = Futile.screen.halfHeight / _orientationSprite0.textureRect.height;
			_orientationSprite0.x = -Futile.screen.halfWidth * 0.5f;
			_orientationSprite0.y = Futile.screen.halfHeight * 0.5f;
			
			// The red sprite covers the top-right quadrant; at 1024x768 its center is (256, 192).
			_orientationSprite1.scaleX = Futile.screen.halfWidth / _orientationSprite1.textureRect.width;
			_orientationSprite1.scaleY = Futile.screen.halfHeight / _orientationSprite1.textureRect.height;
			_orientationSprite1.x = Futile.screen.halfWidth * 0.5f;
			_orientationSprite1.y = Futile.screen.halfHeight * 0.5f;

			// The green sprite covers the bottom-left quadrant; at 1024x768 its center is (-256,
			// -192).
			_orientationSprite2.scaleX = Futile.screen.halfWidth / _orientationSprite2.textureRect.width;
			_orientationSprite2.scaleY = Futile.screen.halfHeight / _orientationSprite2.textureRect.height;
			_orientationSprite2.x = -Futile.screen.halfWidth * 0.5f;
			_orientationSprite2.y = -Futile.screen.halfHeight * 0.5f;
			
			// The blue sprite covers the bottom-right quadrant; at 1024x768 its center is (256,
			// -192).
			_orientationSprite3.scaleX = Futile.screen.halfWidth / _orientationSprite3.textureRect.width;
			_orientationSprite3.scaleY = Futile.screen.halfHeight / _orientationSprite3.textureRect.height;
			_orientationSprite3.x = Futile.screen.halfWidth * 0.5f;
			_orientationSprite3.y = -Futile.screen.halfHeight * 0.5f;
		}
	}
	
	protected void TestOrientation()
	{
		_orientationSprite0 = new FSprite("Futile_White");
		_orientationSprite0.color = new Color(1f, 1f, 1f);

		_orientationSprite1 = new FSprite("Futile_White");
		_orientationSprite1.color = new Color(1f, 0f, 0f);

		_orientationSprite2 = new FSprite("Futile_White");
		_orientationSprite2.color = new Color(0f, 1f, 0f);
		
		_orientationSprite3 = new FSprite("Futile_White");
		_orientationSprite3.color = new Color(0f, 0f, 1f);
		
		// All four sprites are created and added before the first layout, because
		// TestOrientationResize checks only _orientationSprite0.
		AddChild(_orientationSprite0);
		AddChild(_orientationSprite1);
		AddChild(_orientationSprite2);
		AddChild(_orientationSprite3);
		
		// Lays them out right away; later resizes repeat this through HandleResize.
		TestOrientationResize();
	}
	
	protected void HandleOrientationClick(FButton button)
	{
	    // Only LandscapeLeft switches to Portrait; every other orientation, including
	    // LandscapeRight, switches to LandscapeLeft.
	    if (Screen.orientation == ScreenOrientation.LandscapeLeft)
		{
	        Screen.orientation = ScreenOrientation.Portrait;
	        Debug.Log("Portrait (test)");
		}
	    else
		{
	        Screen.orientation = ScreenOrientation.LandscapeLeft;
	        Debug.Log("Landscape (test)");
		}			
	}
	
	protected void TestFEndlessScroll()
	{
		// Builds four layers, added in the order that their first argument rises (0.3, 0.55, 0.65,
		// 0.85), so each later layer is drawn over the earlier ones.
		_endlessScrollBgs = new List<FEndlessScroll>();
		
		// plan jolie
		FEndlessScroll endless3 = new FEndlessScroll(0.3f, Futile.screen.width,
			new List<string>(new string[] {"plan3_1", "plan3_2" }),
			-20f, 200f, 0.8f, 1f);
		// Setting y to -halfHeight puts each layer's origin on the bottom edge of the screen.
		endless3.y = -Futile.screen.halfHeight;
		AddChild(endless3);
		_endlessScrollBgs.Add(endless3);
		
		
		FEndlessScroll endless2 = new FEndlessScroll(0.55f, Futile.screen.width,
			new List<string>(new string[] {"plan2_1", "plan2_2" }) ,
			-20f, 100f, 0.8f, 1f);
		endless2.y = -Futile.screen.halfHeight;
		AddChild(endless2);
		_endlessScrollBgs.Add(endless2);
		
        FEndlessScroll endless1 = new FEndlessScroll(0.65f, Futile.screen.width,
			new List<string>(new string[] {"donjon1", "donjon2", "donjon3" }),
			200f, 5000f, 0.5f, 0.9f);
		endless1.y = -Futile.screen.halfHeight;
		AddChild(endless1);
		_endlessScrollBgs.Add(endless1);

		// arbres depart
		FEndlessScroll endless = new FEndlessScroll(0.85f, Futile.screen.width,
			new List<string>(new string[] {"arbres1", "arbres2", "arbres3"}),
			-20f, 80f, 0.8f, 1);
		endless.y = -Futile.screen.halfHeight;
		AddChild(endless);
		_endlessScrollBgs.Add(endless);
		
		// From now on, each tap scrolls every layer.
		_clickAction = EndlessScrollAdd;
	}
	
	protected void EndlessScrollAdd(Vector2 pos)
	{
		if (_endlessScrollBgs != null)
		{
			foreach (FEndlessScroll endlessScroll in _endlessScrollBgs)
			{
				// Every layer receives the same value of 10, so any difference between layers
				// comes from the scroll objects themselves.
				endlessScroll.Scroll(10f);
			}
		}			
	}
	
	public void TestFInfoStack()
	{
		_clickAction = TestFInfoStackClickAction;
	}
	
	public void TestFInfoStackClickAction(Vector2 pos)
	{
		if (_infoStack == null)
		{
			// A white sprite scaled 100 times is added before the stack so that it is drawn behind
			// it.
			FSprite matte = new FSprite("Futile_White");
			matte.scale = 100f;
			AddChild(matte);
			
			_infoStack = new FInfoStack();
			_infoStack.width =  Futile.screen.width;
			_infoStack.height =  Futile.screen.height;
			AddChild(_infoStack);
		}
		
		// A random value from 0 to 2 is passed as the delay and also printed in the message so the
		// ordering can be checked.
		float delay = RXRandom.Range(0f, 2f);
		_infoStack.Show("COUCOU " + _infoStackCount + " delay=" + delay, delay);
		// The counter advances after Show, so the first message is numbered 0.
		_infoStackCount++;		
	}
	
	public void TestFLabelCounter()
	{
		FLabelCounter label = new FLabelCounter("helvetica48", Config.textParams, 24f);
		// Tag 0 ties the label to the <fcontainer tag='0'/> placeholder used in the markup of the
		// tests that embed it.
		label.tag = 0;
		// The first GoTo with 0 for both arguments sets the starting value before the second GoTo
		// aims at 1000.
		label.GoTo(0, 0f);
		label.GoTo(1000, 3f);
		AddChild(label);
	}
	
	public void TestFContainerTag()
	{
		FLabelCounter label = new FLabelCounter("helvetica48", Config.textParams, 24f);
		label.tag = 0;
		label.GoTo(0, 0f);
		label.GoTo(1000, 3f);
		// The label's tag of 0 matches the <fcontainer tag='0'/> in the popup text, so the label
		// is placed inside that sentence.
		List<FSizedContainer> taggedContainers = new List<FSizedContainer>(new FSizedContainer[] { label });
		
		Popup popup = new Popup("Game Over", "<style text-scale='1' text-color='#EEEEEE'>You've run <fcontainer tag='0'/>meters<br/><style text-scale='0.75'>You survided 1 day, killed 10 enemies and grabbed 120 tiles.</style></style>",
						taggedContainers,
						"OK", null, null, null, null);
						
		PopupManager.Instance.Show(popup, true);
	}
	
	
	protected void TestGoKitShakeGenericProp()
	{
		_clickAction = TestGoKitShakeGenericPropClickAction;
	}
	
	protected void TestGoKitShakeGenericPropClickAction(Vector2 pos)
	{
		if (_goKitSprite == null)
		{
			_goKitSprite = new FSprite("Futile_White");
			AddChild(_goKitSprite);
		}
		
		GoTweenConfig tweenConfig = new GoTweenConfig().oscillateColorProp("color", new Color(0.5f, 0.5f, 0.5f), 0.3f, true);
		tweenConfig.easeType = GoEaseType.ExpoOut;
		Go.to(_goKitSprite, RXRandom.Range(1f, 5f), tweenConfig);
	}
	
	public void TestOscilColor()
	{
		FSprite sprite = new FSprite("Futile_White");
		AddChild(sprite);
		
		FxUtils.OscilColor(sprite, 2f, new Color(1, 0.5f, 0.5f));
	}
	
	public void TestFInfo()
	{
		int numberOfLifesMax = 10;
		
// The lives bar holds 10 lives and starts with none left before GoToAnimated moves it toward 5.
FLivesBar livesBar = new FLivesBar(numberOfLifesMax);
livesBar.tag = 0;
livesBar.remainingLives = 0;
livesBar.GoToAnimated(5f, 1f, 0.5f, false);

// The lives bar has tag 0 and fills the <fcontainer tag='0' width='100'/> slot. Text width is the
// smaller screen side: 1024x768 gives 768.
FPseudoHtmlText text = new FPseudoHtmlText("helvetica48", "<style text-scale='0.75'>Full lives!</style><br/><fcontainer tag='0' width='100'/>", Config.textParams, new List<FSizedContainer>(new FSizedContainer[] { livesBar }), Mathf.Min(Futile.screen.width, Futile.screen.height), PseudoHtmlTextAlign.Center, 1f, null);
		// The info height is 1.2 times the text height, leaving 20 percent extra. Example: text 50
		// high gives 60.
		FInfo popUp = new FInfo(FInfoPosition.Top, text.height * 1.2f, text, Color.white, 0.5f, false);
		FInfo.ShowInfo(popUp, 5f);
	}

	public void TestFSubSprite()
	{
		FSubSprite subSprite = new FSubSprite("enter", new Rect(0f, 0f, 0.5f, 1f));
        AddChild(subSprite);
        
        subSprite = new FSubSprite("diamant", new Rect(0f, 0f, 0.5f, 0.5f));
        AddChild(subSprite);
	}
	
	public void TestFDoor()
	{
		DoorPopup popup = new DoorPopup("Dungeon completed!", "You killed TESt PSEUDOHTML", new List<FSizedContainer>(), 
      	    "OK", null, null, null, null);
		FDoor.DoorTransition("Images/Gd_porte", new Color(0.1f, 0.1f, 0.1f), true, null, popup);
	}
	
	
	public void TestFRepeatSprite()
	{
		// The sprite is created from two size values, scaled to half, and its textureRect is
		// logged.
		FRepeatSprite rSprite = new FRepeatSprite("Images/sol", 512f, 126f);
		rSprite.scale = 0.5f;
		
		Debug.Log("rSprite.textureRect=" + rSprite.textureRect);
		AddChild(rSprite);
	}
	
	
	public void TestPolygonsClipper()
	{
        // The shadow area is 20 smaller than the screen in each direction, with the light at (200,
        // 0).
        FLightSourceShadow lightSourceShadow = new FLightSourceShadow(Futile.screen.width - 20f, Futile.screen.height - 20f);
        lightSourceShadow.lightSource = new Vector2(200f, 00f);
        lightSourceShadow.shadowColor = Color.red;
        lightSourceShadow.alpha = 0.5f;
        AddChild(lightSourceShadow);
		
        
        // Each circle is built with the shadow object as its first argument; this one is then
        // moved 60 up.
        CircleShadowSource circle = new CircleShadowSource(lightSourceShadow, 50f);
        circle.y = 60f;
        
        CircleShadowSource circle2 = new CircleShadowSource(lightSourceShadow, 30f);
	}	
	
	public void TestWTPolygons()
	{
        // Five sample vertices shared by the first two polygon sprites.
        Vector2[] polySample = new Vector2[]
        {
        	new Vector2(0f, 0f), new Vector2(25f, 5f), new Vector2(35f, 45f), new Vector2(20f, 23f),  new Vector2(5f, 57f)
        };

		WTPolygonSprite pSprite = new WTPolygonSprite(new WTPolygonData(polySample));
		pSprite.color = Color.green;
		pSprite.x = Futile.screen.halfWidth - 130f;
		pSprite.y = Futile.screen.halfHeight - 50f;
		// These sprites go on Futile.stage rather than on this page, so removing the page does not
		// remove them.
		Futile.stage.AddChild(pSprite);

        pSprite = new WTPolygonSprite(new WTPolygonData(polySample));
		pSprite.color = Color.green;
		pSprite.x = Futile.screen.halfWidth - 20f;
		pSprite.y = Futile.screen.halfHeight - 50f;
		pSprite.scaleX = 2f;
		pSprite.scaleY = 0.5f;
		pSprite.rotation = 143;
		Futile.stage.AddChild(pSprite);

		// Logs the stored vertices of the scaled (2 by 0.5) and rotated (143) sprite next to
		// GetAdjustedPolygonData's vertices, so the two lists can be compared.
		Vector2[] originalVertices = pSprite.polygonData.polygonVertices;
		for (int i = 0; i < originalVertices.Length; i++)
		{
			Debug.Log("Original vertex " + i + ": " + originalVertices[i]);
		}
		
		Debug.Log("===================================================================================================");
		
		Vector2[] adjustedVertices = pSprite.GetAdjustedPolygonData().polygonVertices;
		for (int i = 0; i < adjustedVertices.Length; i++)
		{
			Debug.Log("Adjusted vertex " + i + ": " + adjustedVertices[i]);
		}
        
        
		// Builds a 50-point circle of radius 50. Each step is 2π/50, about 0.1257 radians, and
		// using i + 1 starts at one step. Example: i = 0 gives about (49.6, 6.27), and i = 49
		// reaches 2π, giving (50, 0).
		int range = 50;
        float angle = 2f * Mathf.PI / range;	// relative to circle full list
        float polyRadius = 50f;
        Vector2[] attacker = new Vector2[range];
        
        for (int i = 0; i < range; i++)
        {
			float coordX = Mathf.Cos(angle * (i + 1)) * polyRadius;
			float coordY = Mathf.Sin(angle * (i + 1)) * polyRadius;
            attacker[i] = new Vector2(coordX, coordY);
        }

        
		pSprite = new WTPolygonSprite(new WTPolygonData(attacker));
		pSprite.color = Color.cyan;
		pSprite.x = Futile.screen.halfWidth - 100f;
		pSprite.y = Futile.screen.halfHeight - 150f;
		Futile.stage.AddChild(pSprite);
	}
	

	// FLabelAnimate
	protected void TestFLabelAnimate()
	{
		_clickAction = TestFLabelAnimateClickAction;
	}
	
	protected void TestFLabelAnimateClickAction(Vector2 touch)
	{
		// The label is placed at the touch point. Its endVisibleCharIdx is then tweened to
		// text.Length over 1, so the characters appear one by one.
		FLabelAnimate label = new FLabelAnimate("helvetica48", "The quick brown fox\njumps over the lazy\ndog", false, null);
		label.SetPosition(touch);
		AddChild(label);

				
		GoTweenConfig tweenConfig = new GoTweenConfig().intProp("endVisibleCharIdx", label.text.Length);
		Go.to(label, 1.0f, tweenConfig);

		FTextParams _draftParams = Config.textParams;
		// The markup names MyMethodNameWithData as its button action and passes this page as the
		// final argument; the public method below carries that name.
		FPseudoHtmlText text = new FPseudoHtmlText("helvetica48", "<style text-scale='1.25'>FPseudoHtmlText</style><br/><style text-scale='0.75'>With FPseudoHtmlText you get a PSeudo HTML renderer for Futile. The pseudo html code is rendered within a limited width (word cut), can be centered, left or right aligned. You can change <style text-color='#FF99FF'>text colors or <style text-alpha='0.5'>alpha or <style text-scale='1.25'>size with nested styles</style></style><br/>But that's not all, you can also display FSprites <fsprite src='diamant'/> and also <fbutton src='yes' label='FButtons' scale='0.5' label-scale='0.5' color-down='#FF0000' action='MyMethodNameWithData' data='mybutttonid'/>. It can be used for popups or credits pages for example. It's easy to add your own tags to instantiate your favorite Futile nodes (FSliceButton, FSliceSprite...).</style>", _draftParams, 400, PseudoHtmlTextAlign.Left, 1f, this);
		AddChild(text);
		// Resetting to 0 before the tween makes the reveal start from an empty text and run up to
		// charCount over 3.
		text.endVisibleCharIdx = 0;
		tweenConfig = new GoTweenConfig().intProp("endVisibleCharIdx", text.charCount);
		Go.to(text, 3.0f, tweenConfig);
	}

	// Popup manager
	protected void TestPopupManager()
	{
		// Shows a modal question popup with "no" and "yes" answers.
		PopupManager.Instance.Show(new Popup("Retreat?", "<style text-scale='0.75'>Exiting when\nthere are still\nmonsters will\ncost you half of\nyour life.</style>", "no", "yes", null, null, null), true);
	}
	

	
	// FSpeechBubble test
	protected void TestSpeechBubbles()
	{
		_clickAction = TestSpeechBubblesClickAction;
	}

	
	protected void TestSpeechBubblesClickAction(Vector2 touch)
	{
		// The bubble sits on the stage root and is created only once; every tap resizes it to
		// 100x100 and points it at the touch.
		if (_bubble == null)
		{
			_bubble = new FSpeechBubble(false);
			_bubble.backgroundColor = Color.white;
			Futile.stage.AddChild(_bubble);
		}
		
		// Besides resizing this bubble, each tap also shows a new manager-owned bubble with the
		// rich text at the touch point.
		_bubble.SetSizeAndPointer(100f, 100f, touch, 10f);
		
		// Prepare content
		FPseudoHtmlText text = new FPseudoHtmlText("helvetica48", "<style text-scale='1.25'>FSpeechBubble</style><br/><style text-scale='0.5'>Combined with a FPseudoHtmlText. How cool is that? <style text-color='#FF99FF'><br/><fsprite width='50' src='diamant'/>. With FSprites and FButtons inside, that's pretty cool! <fbutton src='yes' label='FButtons' scale='0.5' label-scale='0.5' color-down='#FF0000' action='MyMethodNameWithData' data='mybutttonid'/></style>", Config.textParams, 200, PseudoHtmlTextAlign.Left, 1f, this);

		// Show it with a popping animation
		FSpeechBubbleManager.TransitionPop(FSpeechBubbleManager.Instance.Show(text, touch, 10f));
	}
	
		// FPseudoHtmlText test
	public void TestFPseudoHtmlText()
	{
		// Tag 0 matches the <fcontainer tag='0'/> inside the first sentence of the markup below.
		FLabelCounter label = new FLabelCounter("helvetica48", Config.textParams, 24f);
		label.tag = 0;
		label.GoTo(0, 0f);
		// Counts toward 100000 this time, a much larger target than the label tests above.
		label.GoTo(100000, 3f);
		
		FTextParams _draftParams = Config.textParams;
		FPseudoHtmlText text = new FPseudoHtmlText("helvetica48", "<style text-scale='1.25'>FPseudoHtmlText</style><br/><style text-scale='0.75'>With FPseudoHtmlText <fcontainer tag='0'/> you get a PSeudo HTML renderer for Futile. The pseudo html code is rendered within a limited width (word cut), can be centered, left or right aligned. You can change <style text-color='#FF99FF'>text colors or <style text-alpha='0.5'>alpha or <style text-scale='1.25'>size with nested styles</style></style><br/>But that's not all, you can also display FSprites <fsprite src='diamant' width='25%' float='left'/> and also <break/><fbutton src='yes' label='FButtons' scale='0.5' label-scale='0.5' color-down='#FF0000' action='MyMethodNameWithData' data='mybutttonid' float='left'/>. It can be used for popups or credits pages for example. It's easy to add your own tags to instantiate your favorite Futile nodes (FSliceButton, FSliceSprite...).</style><style align='right'><br/>Right align fsd fds fds dsf sdfqdsfqdsfdqsfqsdfqdsf dsqfqdsfds f dsqf dsqf qds f qsdf dsf qsd f dsqf qdf qds fqd sf qsdf qds fq dsf qf qf qd sfq<br/></style>", _draftParams, new List<FSizedContainer>(new FSizedContainer[] { label }), 400, PseudoHtmlTextAlign.Left, 1f, this);
		
		AddChild(text);
	}

	/// <summary>
	/// Called by name from the markup buttons, with the button's data attribute (here
	/// "mybutttonid") as its argument; the log text notes that it must be public.
	/// </summary>
	public void MyMethodNameWithData(string data)
	{
		Debug.Log("MyMethodNameWithData called (must be declared public) data=" + data); 		
	}
	/// <summary>
	/// The variant with no parameter, for buttons that carry no data attribute.
	/// </summary>
	public void MyMethodNameWithoutData()
	{
		Debug.Log("MyMethodNameWithoutData called (must be declared public)"); 		
	}
	
	// FScrollContainer test
	public void TestFScrollContainer()
	{
		// The view is 30x200 and the content 30x600, so only a third of the content shows at once.
		FScrollContainer scrollContainer = new FScrollContainer(30f, 200f);
		scrollContainer.SetContentSize(30f, 600f);
		scrollContainer.x = -100f;
		AddChild(scrollContainer);
		// Two magnet points are added, at y = -100 and y = 100.
		scrollContainer.magnets.Add(new Vector2(0f, -100f));
		scrollContainer.magnets.Add(new Vector2(0f, 100f));
		
		// Add scrollable samples 
		FSprite sprite = new FSprite("Futile_White");
		sprite.color = new Color(1f, 0f, 0f);
		// Each band is scaled to 30x150 whatever the texture size. The centers at -225, -75, 75
		// and 225 tile the 600-high content exactly from -300 to 300, in red and green.
		sprite.scaleX = 30f / sprite.textureRect.width;
		sprite.scaleY = 150f / sprite.textureRect.height;
		sprite.y = -225f;
		scrollContainer.contentContainer.AddChild(sprite);
	
		sprite = new FSprite("Futile_White");
		sprite.color = new Color(0f, 1f, 0f);
		sprite.scaleX = 30f / sprite.textureRect.width;
		sprite.scaleY = 150f / sprite.textureRect.height;
		sprite.y = -75f;
		scrollContainer.contentContainer.AddChild(sprite);
	
		sprite = new FSprite("Futile_White");
		sprite.color = new Color(1f, 0f, 0f);
		sprite.scaleX = 30f / sprite.textureRect.width;
		sprite.scaleY = 150f / sprite.textureRect.height;
		sprite.y = 75f;
		scrollContainer.contentContainer.AddChild(sprite);
	
		sprite = new FSprite("Futile_White");
		sprite.color = new Color(0f, 1f, 0f);
		sprite.scaleX = 30f / sprite.textureRect.width;
		sprite.scaleY = 150f / sprite.textureRect.height;
		sprite.y = 225f;
		scrollContainer.contentContainer.AddChild(sprite);
		
		// Add something clickable
		FScrollButton button = new FScrollButton("Futile_White", "Futile_White");
		button.SetColors(Color.blue, new Color(0f, 0f, 0.5f));
		button.SignalRelease += HandleScrollButtonRelease;
		// The button lives inside the scrolled content, and its release opens a popup.
		scrollContainer.contentContainer.AddChild(button);

		
		// Add another one unscrollable, to test visibility
		FSprite line = new FSprite("Futile_White");
		AddChild(line);
		line.scaleX = 150f / line.textureRect.width;
		line.scaleY = 8f / line.textureRect.height;
	
		// Asks the container to scroll a 1x1 zone at (20, 200) into view, passing 3 as the last
		// argument.
		scrollContainer.MoveToMakeContentZoneVisible(new Rect(20f, 200f, 1f, 1f), 3f);
	}
	
	protected void HandleScrollButtonRelease(FButton button)
	{
		Debug.Log("SCROLL BUTTON CLICK");
		PopupManager.Instance.Show(new Popup("TOTO", "titi patata \ntoto", "no", "yes", null, null, null), true);
	}
	
	public void TestGoKiOnCompleteBug()
	{
		_clickAction = TestGoKiOnCompleteBugClickAction;
	}
	
	public void TestGoKiOnCompleteBugClickAction(Vector2 pos)
	{
		FSprite sprite = new FSprite("coeur");
		AddChild(sprite);
		
		GoTweenConfig _draftConfig;
		// The chain is set to one PingPong iteration and removes itself from GoKit when it
		// completes.
		GoTweenChain chain = new GoTweenChain(new GoTweenCollectionConfig().setIterations(1, GoLoopType.PingPong));
		chain.autoRemoveOnComplete = true;
		
		_draftConfig = new GoTweenConfig().floatProp("scale", 2f);
		// The scale tween and then the x tween run in sequence, each with its own completion
		// handler; the chain has a third handler for the end.
		chain.append(new GoTween(sprite, 0.5f, _draftConfig, HandleTween0Completed));

		_draftConfig = new GoTweenConfig().floatProp("x", 100f);
		chain.append(new GoTween(sprite, 0.5f, _draftConfig, HandleTween1Completed));

		chain.setOnCompleteHandler (HandleChainCompleted);
		
		chain.play ();    	
	}
	
	protected void HandleTween0Completed (AbstractGoTween tween)
    {
		Debug.Log("HandleTween0Completed");
    }
	
	/// <summary>
	/// When the second tween ends it takes the tween's target, the sprite, off its container.
	/// </summary>
	protected void HandleTween1Completed (AbstractGoTween tween)
    {
		Debug.Log("HandleTween1Completed");
		((tween as GoTween).target as FSprite).RemoveFromContainer();
    }
	
	protected void HandleChainCompleted (AbstractGoTween tween)
    {
		Debug.Log("HandleChainCompleted");
    }
	
	/// <summary>
	/// Writes three Int32 values through a BinaryWriter, saves the bytes, loads them back and reads
	/// them in the same order.
	/// </summary>
	protected void TestFilesIO()
	{
		// Save
		using (MemoryStream wStream = new MemoryStream())
		{
	    	using (BinaryWriter writer = new BinaryWriter(wStream))
			{
		        // Each Int32 takes 4 bytes, so the three writes give 12 bytes, the length the log
		        // below should show if the file round-trips.
		        writer.Write(0);
		        writer.Write(1);
		        writer.Write(10);
				FileUtils.Save("titi.txt", wStream.ToArray());
			}
		}

		// Load
		byte[] loadBuffer = FileUtils.Load("titi.txt");
		Debug.Log("loadBuffer.Length=" + loadBuffer.Length);
		
		// Read
		using (MemoryStream rStream = new MemoryStream(loadBuffer))
		{
			using (BinaryReader reader = new BinaryReader(rStream))
			{
				// The reads must match the write order and types; reading in a different order or
				// size would misread the values.
				Debug.Log ("0=" + reader.ReadInt32 ());
				Debug.Log ("1=" + reader.ReadInt32 ());
				Debug.Log ("10=" + reader.ReadInt32 ());
			}
		}
	}

	// Speechbubble follower test
	public void TestFollowers()
	{
		FSprite sprite = new FSprite("Futile_White");
		AddChild(sprite);
		// The sprite oscillates, and the bubble below is anchored to it through an FNodeFollower.
		FxUtils.Oscil(sprite, 2f, 100f, 100f);
		
		// Add something decorative to follow
		FPseudoHtmlText text = new FPseudoHtmlText("helvetica48", "Follower!", Config.textParams, 100f, PseudoHtmlTextAlign.Center, 1f, this);
	
		// Passes the manager's defaults for margins, pointer length, background color and visible
		// area, with this page as owner and an anchor at the sprite's current global origin.
		FSpeechBubble bubble = FSpeechBubbleManager.Instance.Show(text, text.width, text.height,
			FSpeechBubbleManager.Instance.defaultContentMarginX, FSpeechBubbleManager.Instance.defaultContentMarginY,
			sprite.LocalToGlobal(Vector2.zero),
			FSpeechBubbleManager.Instance.defaultPointerLength, 10f ,
			FSpeechBubbleManager.Instance.defaultBackgroundColor, this,
			FSpeechBubbleManager.Instance.defaultVisibleArea, null);
			
		FSpeechBubbleManager.TransitionPop(bubble);
		FSpeechBubbleManager.TransitionFadeOut(bubble, 1f);
		// The follower is attached after both transitions are started.
		bubble.nodeFollower = new FNodeFollower(bubble, sprite);
	}
	
	// Test sun rays
	protected void TestSunRays()
	{
		_clickAction = TestSunRaysClickAction;
	}

	protected void TestSunRaysClickAction(Vector2 pos)
	{
		if (_bouquet0 == null)
		{
			// The first tap creates two bouquets that rotate in opposite directions forever (-1
			// iterations, PingPong), one by 90 over 2 and the other by -90 over 1.3.
			_bouquet0 = new FSunRaysBouquet(7, 10f, 15f, 6f, 100f, 30f, new Color(1f, 1f, 1f, 0.5f), new Color(0.1f, 0.1f, 0.1f, 0.5f));
			AddChild(_bouquet0);
			GoTweenConfig config = new GoTweenConfig().floatProp("rotation", 90f);
			config.setIterations(-1, GoLoopType.PingPong);
			config.easeType = GoEaseType.SineInOut;
			Go.to(_bouquet0, 2f, config);
			
			
			_bouquet1 = new FSunRaysBouquet(5, 10f, 15f, 6f, 100f, 30f, new Color(1f, 1f, 1f, 0.5f), new Color(0.1f, 0.1f, 0.1f, 0.5f));
			AddChild(_bouquet1);
			config = new GoTweenConfig().floatProp("rotation", -90f);
			config.setIterations(-1, GoLoopType.PingPong);
			config.easeType = GoEaseType.SineInOut;
			Go.to(_bouquet1, 1.3f, config);
		}
		
		// lengthMin is random between 10 and 200, and lengthMax is derived from it; both bouquets
		// receive the same pair.
		float lengthMin = RXRandom.Range(10f, 200f);
		float lengthMax = lengthMin * RXRandom.Float(0.5f);
		
		_bouquet0.SetLength(lengthMin, lengthMax, 0.6f, 0.5f);
		_bouquet1.SetLength(lengthMin, lengthMax, 0.6f, 0.5f);
	}
	
	// Test no sibling shaders
	protected void TestClickContainerTestAction(Vector2 pos)
	{
		// Clearing first keeps exactly one ClickContainerTest on screen, placed at the latest tap.
		_clickDraws.RemoveAllChildren();
		_clickDraws.AddChild(new ClickContainerTest(pos));
	}
	
	protected void TestClickContainerTest()
	{
		_clickAction = TestClickContainerTestAction;
	}

	// Multi touch management
	public void HandleMultiTouch (FTouch[] touches)
    {
        // Began, Moved and Stationary phases are skipped, and Canceled matches no branch, so only
        // Ended touches run the click action. Two fingers lifted in the same frame run it twice.
        foreach (FTouch singleTouch in touches)
		{
			if(singleTouch.phase == TouchPhase.Began)
			{
				continue;
			}
			
			if(singleTouch.phase == TouchPhase.Moved || singleTouch.phase == TouchPhase.Stationary)
			{
				continue;
			}
			
			if(singleTouch.phase == TouchPhase.Ended)
			{
				if (_clickAction != null)
				{
					_clickAction(singleTouch.position);	
				}
				continue;
			}
		}
	}

	protected override  void HandleUpdate()
	{
		// The counter is static, so it is shared by all instances and never reset here.
		frameCount++;
	}
}
