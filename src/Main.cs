/*
 * Boots the app as a MonoBehaviour: it configures Futile and the tween library, loads atlases and
 * fonts, then shows the first page and fades to the title. It owns the page navigation.
 * FadeToPage, DoorToPage and PopFade all end in GoToPage, which swaps the stage child and
 * maintains a stack of pushed pages. Transition state lives in fields between the two halves of
 * each transition, so only one transition should be in flight at a time. It also handles app pause
 * and quit saving, feedback links and small logging helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Main : MonoBehaviour
{
    public static Main instance;

    /// <summary>
    /// Shared pool of 30 match sprites, created up front.
    /// </summary>
    public Pooling.Pool<FMatchSprite> matchSpritePool = new Pooling.Pool<FMatchSprite>(30, FMatchSprite.NewPooledFMatchSprite, Pooling.LoadingMode.FIXED, Pooling.AccessMode.RECYCLE_OLDEST);

	protected string officialUrl = "http://games.example/experiments/minidungeon/minidungeon.html";
    protected List<string> authorizedHosts = new List<string>() { "games.example", "www.games.example", "localhost", "127.0.0.1" };

    /// <summary>
    /// Pages pushed with push=true wait here. Returning to the top page pops it instead of starting
    /// it again.
    /// </summary>
    protected List<Page> _pagesStack = new List<Page>();
	protected PageType _currentPageType;
    protected PageType _transitionPageType;
    protected bool _transitionPush;
	protected Page _currentPage = null;
	protected Page _transitionPage = null;
	protected FStage _stage;
	public FParticleSystem particles;

	public FContainer popupsContainer;

    protected object _fadePageParam0;
    protected float _fadePageDuration;
    protected DistortionPostProcessing _transitionPageDistortionPostProcessing;

    protected FDoor _door;
    protected Action _doorMidletransitionActionStop;

    protected object _doorPageParam0;

    public object pageParam0;
	
	public Page currentPage {
		get { return _currentPage; }
	}
	
	private void Start() {
        GoogleAnalyticsHelper.Settings("UA-00000000-0", "minidungeons.example");
		
		// instance is set first because later code, including pages, reaches Main through it.
		instance = this;

        SiteLockCheck();

        Go.defaultEaseType = GoEaseType.Linear;
        Go.duplicatePropertyRule = GoDuplicatePropertyRuleType.RemoveRunningProperty;

		FutileParams futileParams = new FutileParams(true, true, true, true);
		
		futileParams.AddResolutionLevel(480.0f, 	1.0f, 	1.0f, 	"_Scale1");
		futileParams.AddResolutionLevel(960.0f, 	2.0f, 	2.0f, 	"_Scale2");
        futileParams.AddResolutionLevel(1024.0f, 2.0f, 2.0f, "_Scale2");
        futileParams.AddResolutionLevel(1280.0f, 2.0f, 2.0f, "_Scale2");
        futileParams.AddResolutionLevel(2048.0f, 4.0f, 4.0f, "_Scale4");
		
		futileParams.shouldLerpToNearestResolutionLevel = true;
		
		// Origin (0.5,0.5) puts stage coordinates at the screen centre, which the page layouts
		// rely on with halfWidth and halfHeight.
		futileParams.origin = new Vector2(0.5f,0.5f);				
		
		Futile.instance.Init( futileParams );
		
		BriviNia.Init();
		
		_stage = Futile.stage;

        // Popups and particles are added before any page. Pages added later land above them, so
        // UpdateStageFront re-raises both after each page change.
        popupsContainer = new FContainer();
		_stage.AddChild(popupsContainer);

        particles = new FParticleSystem(Config.PARTICLES_MAX);
        particles.shouldNewParticlesOverwriteExistingParticles = true;
		_stage.AddChild(particles);

        LoadThings();
	}
    protected void InitEnd()
    {
        // A bare Page becomes the current page first, so the following fade has a page to mark as
        // exiting and replace.
        GoToPage(PageType.Page);

        PageEventLog("startapp_version_" + 1);
        FadeToPage(PageType.PageTitle);

        BLLogs.SCHEDULE_DURATION = 60;
        BLLogs.GAME_ID = "SwipeRPG" + 1;
        SocialManager.Instance.Load();

        // Ads are started one second after the title fade begins.
        Futile.instance.StartDelayedCallback(InitAds, 1.0f);
    }
    /// <summary>
    /// Loads every atlas and font. If memory runs out, the whole list is retried 0.5s later and
    /// InitEnd is skipped for this attempt.
    /// </summary>
    protected void LoadThings()
    {
        try
        {
            Futile.atlasManager.LoadAtlas("Atlases/Tiles0");
            Futile.atlasManager.LoadAtlas("Atlases/Tiles1");
            Futile.atlasManager.LoadAtlas("Atlases/TilesBgs");
            Futile.atlasManager.LoadAtlas("Atlases/menus0");
            Futile.atlasManager.LoadAtlas("Atlases/titleanim0");
            Futile.atlasManager.LoadFont("helvetica48", "helvetica48", "Atlases/helvetica48" + Futile.resourceSuffix, 0, 0);
            Futile.atlasManager.LoadFont("Atlases/menus0_helvetica48", "Atlases/menus0_helvetica48", "Atlases/helvetica48" + Futile.resourceSuffix, 0, 0);
            Futile.atlasManager.LoadFont("gridfont96", "gridfont96", "Atlases/gridfont96" + Futile.resourceSuffix, 0, 0);
            Futile.atlasManager.LoadFont("Atlases/menus0_gridfont96", "Atlases/menus0_gridfont96", "Atlases/gridfont96" + Futile.resourceSuffix, 0, 0);
            Futile.atlasManager.LoadFont("trajan", "trajan", "Atlases/trajan" + Futile.resourceSuffix, 0, 0);
            Futile.atlasManager.LoadFont("Atlases/menus0_trajan", "Atlases/menus0_trajan", "Atlases/trajan" + Futile.resourceSuffix, 0, 0);
        }
        catch (OutOfMemoryException)
        {
            // The retry calls InitEnd once everything is loaded.
            Futile.instance.StartDelayedCallback(LoadThings, 0.5f);
            return;
        }
        InitEnd();
    }
    protected void InitAds()
    {
        MyAdsManager.Instance.Init();
    }
    /// <summary>
    /// The fbutton action names match EmailFeedback and FormFeedback below, and this instance is
    /// passed to the popup along with them.
    /// </summary>
    public void TestsWarning()
    {
        string optionsStr = "Feedback";
        optionsStr += " <fbutton " + Config.htmlFButtonsGenParams + " label='Email' action='EmailFeedback' data='0'/>";
        optionsStr += " <fbutton " + Config.htmlFButtonsGenParams + " label='Form' action='FormFeedback' data='0'/>";
        PopupManager.Instance.Show(new Popup("Alpha tests version " + 1, "<style text-scale='0.75'>You're playing an alpha test version of Mini Dungeons (maybe not final title), a game in the making since nov 2012.<br/><br/><style text-color='#FF1111'>Thank you</style> for testing, many things can change until the final release of the game, in particular thanks to your feedback.<br/><br/>Anonymous data is collected while you play the game (play duration, best scores, dungeons you die and why).<br/><br/>You can provide feedback by email at feedback@games.example or with the anonymous form I've set on google forms.</style><br/><br/>"+optionsStr, this, null, "Close", null, null, null, null), true);
    }
    public void EmailFeedback(object data)
    {
        Application.OpenURL("mailto:feedback@games.example?Subject=MiniDungeons%20v" + 1 + "%20feedback");
    }
    public void FormFeedback(object data)
    {
        Application.OpenURL("https://docs.google.com/forms/d/FORM_ID/viewform");
    }
    /// <summary>
    /// A square screen counts as not portrait.
    /// </summary>
    public bool IsPortrait()
    {
        return(Futile.screen.width < Futile.screen.height);
    }
    protected void SiteLockCheck() { return; }
    /// <summary>
    /// Builds a script condition that is true only when the host equals none of authorizedHosts. It
    /// checks the parent frame first, then the page itself, and replaces the location with
    /// officialUrl when the condition holds.
    /// </summary>
    protected void SiteLockCheckGo()
    {
        string condition = "true";
        foreach(string host in authorizedHosts)
        {
            condition += " && (gmhost!='" + host + "')";
        }
		Application.ExternalEval
        (
            "var gmhost; gmhost=parent.document.location.host; if(parent && ("+condition+")) { window.top.location.replace('"+officialUrl+"'); } gmhost=document.location.host; if("+condition+") { window.location.replace('"+officialUrl+"'); } "
        );
	}
    public void StartNewGame()
    {
        GenericProgressData.Instance.Restart();
        instance.FadeToPage(PageType.PageGame, true);
    }
    public void ResumeGoPlayPage()
    {
        instance.FadeToPage(PageType.PageGame, true);
    }
    /// <summary>
    /// Order matters: particles are moved last, so they end up above the popups.
    /// </summary>
    public void UpdateStageFront()
    {
        popupsContainer.MoveToFront();
        particles.MoveToFront();
    }
    public void FadeToPage(PageType pageType)
    {
        FadeToPage(pageType, false);
    }
    public void FadeToPage(PageType pageType, bool force)
    {
        FadeToPage(pageType, Color.black, 1.0f, force, null);
    }
    public void FadeToPage(PageType pageType, Color color, float duration)
    {
        FadeToPage(pageType, color, duration, false, null);
    }
    /// <summary>
    /// The type check skips a fade to the page already shown unless force is set. The target type
    /// is stored here, and the page is created only at mid-fade.
    /// </summary>
    public void FadeToPage(PageType pageType, Color color, float duration, bool force, object param0, bool push = false, bool distort = false)
    {
        if (_currentPageType == pageType && force == false) return;
        _transitionPageType = pageType;

        FadeToPage(null, color, duration, param0, push, distort);
    }
    /// <summary>
    /// Both halves of the fade take duration*0.5 each, with a 0.1s pause between them. The default
    /// of 1.0 gives 0.5s to black, the swap, then 0.5s back.
    /// </summary>
    protected void FadeToPage(Page page, Color color, float duration, object param0, bool push = false, bool distort = false)
    {
        _fadePageParam0 = param0;
        _transitionPush = push;

        _fadePageDuration = duration;
        if(_currentPage != null)_currentPage.exiting = true;
        // When a page instance is given (PopFade), it overrides any type stored by the public
        // overload.
        if (page != null)
        {
            _transitionPageType = PageType.None;
            _transitionPage = page;
        }

        // A white sprite, scaled to cover the whole screen, is tinted and faded from alpha 0 to 1.
        FSprite fade = new FSprite("Futile_White");
        fade.scaleX = Futile.screen.width / fade.textureRect.width;
        fade.scaleY = Futile.screen.height / fade.textureRect.height;
        fade.color = color;
        fade.alpha = 0;
        _stage.AddChild(fade);

        GoTweenConfig myTweenConfig = new GoTweenConfig()
            .floatProp("alpha", 1)
            .onComplete(MiddleFadeTransition);
        myTweenConfig.setEaseType(GoEaseType.Linear);
        Go.to(fade, _fadePageDuration * 0.5f, myTweenConfig);

        // Distortion ramps up to 0.25 over the first half and is eased back and rebounded in
        // MiddleFadeTransitionDelayed.
        if (distort)
        {
            _transitionPageDistortionPostProcessing = DistortionPostProcessing.Get();
            _transitionPageDistortionPostProcessing.amplitude = 0;
            _transitionPageDistortionPostProcessing.GoTo(false, Vector2.zero, 0.25f, _fadePageDuration * 0.5f, GoEaseType.SineInOut);
        }
    }
    protected void MiddleFadeTransition(AbstractGoTween tween)
    {
        // The tween's target is the fade sprite. It is passed on so the second half can reuse it.
        Futile.instance.StartDelayedCallback(MiddleFadeTransitionDelayed, ((GoTween)tween).target, 0.1f);
    }
    protected void MiddleFadeTransitionDelayed(object o)
    {
        if (_transitionPage != null)
        {
            // A stored page instance wins over a stored type. Both are cleared afterwards so the
            // next transition starts clean.
            GoToPage(_transitionPage, true, _fadePageParam0, _transitionPush);
        }
        else
        {
            GoToPage(_transitionPageType, true, _fadePageParam0, _transitionPush);
        }
        _transitionPage = null;
        _fadePageParam0 = null;
        _transitionPageType = PageType.None;

        FSprite fade = (FSprite)o;
        // Re-adding the fade moves it above the page just added, so the new page is revealed as it
        // fades out.
        fade.RemoveFromContainer();
        _stage.AddChild(fade);

        GoTweenConfig myTweenConfig = new GoTweenConfig()
            .floatProp("alpha", 0)
            .onComplete(FxHelper.Instance.RemoveFromContainer);
        myTweenConfig.setEaseType(GoEaseType.Linear);
        Go.to(fade, _fadePageDuration * 0.5f, myTweenConfig);

        if (_transitionPageDistortionPostProcessing != null)
        {
            _transitionPageDistortionPostProcessing.GoTo(false, Vector2.zero, 0, 0.5f, GoEaseType.SineIn);
            Futile.instance.StartDelayedCallback(HandleDistortRebonds, 0.5f);
        }
    }
    protected void HandleDistortRebonds()
    {
        // Starts a rebound of -0.1 after the distortion has eased to zero, then drops the
        // reference so the next fade without distortion skips this step.
        _transitionPageDistortionPostProcessing.StartIt(Vector2.zero, -0.1f, _fadePageDuration * 1.1f, _fadePageDuration * 0.5f);
        _transitionPageDistortionPostProcessing = null;
    }
    /// <summary>
    /// Closes a door over the screen. The page swap waits until HandleTransitionDoorClosed runs.
    /// </summary>
    public void DoorToPage(PageType pageType, bool force, object param0 = null, DoorPopup popup = null)
    {
        if (_currentPageType == pageType && force == false) return;
        _doorPageParam0 = param0;
        if(_currentPage != null)_currentPage.exiting = true;
        _transitionPageType = pageType;
        _door = FDoor.DoorTransition("Images/Gd_porte", BG_DOOR_COLOR, true, HandleTransitionDoorClosed, popup);
        UpdateStageFront();
    }
    /// <summary>
    /// Resumes a door transition that was held at the closed state. Calling it with no pending door
    /// does nothing.
    /// </summary>
    public void DoorToPageTransitionContinue()
    {
        if (_door == null) return;
        Futile.instance.StartDelayedCallback(_door.Open, 0.1f);
        DoorToPageTransition();
    }
    protected void DoorToPageTransition()
    {
        GoToPage(_transitionPageType, true, _doorPageParam0, false);
        _doorPageParam0 = null;
        _transitionPageType = PageType.None;
        // The door and then popups and particles are raised above the new page so the door can
        // open over it.
        _door.MoveToFront();
        UpdateStageFront();
        _door = null;
    }
    /// <summary>
    /// When a mid-transition action is set, the door stays closed and the current page is hidden.
    /// That action is then responsible for later calling DoorToPageTransitionContinue.
    /// </summary>
    protected void HandleTransitionDoorClosed(FDoor door)
    {
        if (_doorMidletransitionActionStop != null)
        {
            door.transitionAutoOpen = false;
            _currentPage.isVisible = false;
            _doorMidletransitionActionStop.Invoke();
        }
        else
        {
            DoorToPageTransition();
        }
    }
    /// <summary>
    /// Fades back to the page on top of the stack. GoToPage recognises it and resumes it instead of
    /// starting it. An empty stack does nothing.
    /// </summary>
    public void PopFade()
    {
        if (_pagesStack.Count > 0)
        {
            FadeToPage(_pagesStack[_pagesStack.Count - 1], Color.black, 0.25f, null);
        }
    }
    public void GoToPage(PageType pageType)
    {
        GoToPage(pageType, false, null);
    }
    /// <summary>
    /// pageParam0 holds param0 only while the new page is swapped in and started, then it is reset
    /// to null.
    /// </summary>
    public void GoToPage(PageType pageType, bool force, object param0 = null, bool push = false)
    {
        if (_currentPageType == pageType && force == false) return;
        
        pageParam0 = param0;
        
        Page page = null;
        
        //page is dynamically retrieved based on it's type
        //and it's instance is created on the run
        Type clsType = Type.GetType(pageType.ToString());
        // The enum value's name must match a class name that Type.GetType can resolve. That class
        // also needs a parameterless constructor.
        page = (Page)Activator.CreateInstance(clsType);
        
        GoToPage(page, force, param0, push);
    }
    public void GoToPage(Page pageToCreate, bool force, object param0 = null, bool push = false)
    {
        if(pageToCreate!=null)
        {
            // The current type is recovered from the class name (case-insensitive), so the enum
            // and class names must match.
            _currentPageType = (PageType)Enum.Parse(typeof(PageType), pageToCreate.GetType().Name, true);

            if (_currentPage != null) //only set if this is not the initial page
            {
                //shove the current page off the screen and remove it as a child
                if(push == false) _currentPage.Bye();
                _stage.RemoveChild(_currentPage);

                if(push) _pagesStack.Add(_currentPage);
            }
            
            //here we create the new page by casting it to a Page object
            _currentPage = pageToCreate;
            _stage.AddChild(_currentPage);
            
            // The incoming page is the stack top only when returning through PopFade. It is popped
            // and re-laid out, and exiting is cleared because the fade set it.
            if (_pagesStack.Count > 0 && _pagesStack[_pagesStack.Count - 1] == _currentPage)
            {
                _pagesStack.RemoveAt(_pagesStack.Count - 1);
                _currentPage.HandleResize(false);
                _currentPage.exiting = false;
            }
            else
            {
                _currentPage.Start();
                // A normal (non-push) navigation drops every stacked page.
                if(push == false) _pagesStack.Clear();
            }
            UpdateStageFront();
        }
        pageParam0 = null;
    }
    public void TrySaving()
	{
        // Only a game page has anything to save.
        PageGame pg = _currentPage as PageGame;
        if(pg != null) pg.TrySaving();
	}
	private void OnApplicationQuit()
	{
        TrySaving();
        ExitLog();
	}
    private void OnApplicationFocus()
    {
        FSoundManager.OnApplicationFocus();
    }
    private void OnApplicationPause(bool paused)
    {
        // On pause, play time is flushed and the game saved, because the app may be killed without
        // a quit event.
        if (paused)
        {
            GenericProgressData.Instance.FlushPlayDuration();
            TrySaving();
        }
        else
        {
            GenericProgressData.Instance.ResumePlayDuration();
        }
    }
    public void ShowGameOver()
    {
    }
    public void ShowStats()
    {
        instance.FadeToPage(PageType.PageStats, true);
    }
    public void ShowTitle()
    {
        instance.FadeToPage(PageType.PageTitle, true);
    }

    #region bgdoorcolor

    private static Color BG_DOOR_COLOR = new Color(0, 0, 0);

    #endregion
    #region debugandlogcat

    public static string GetNTimes(int n)
    {
        // Negative n falls through, so -1 gives "-1 times".
        if (n == 0) return "never";
        if (n == 1) return "once";
        if (n == 2) return "twice";
        return n + " times";
    }
    /// <summary>
    /// Whole seconds are turned into minutes, truncated to one decimal. For example, 125.7s gives
    /// 125, then 2.083, then 20, then "2mn".
    /// </summary>
    public static string GetLogFixedTime()
    {
        float t = (int)Time.fixedTime;
        t /= 60;
        return (((int)(t*10))/10f)+"mn";
    }
    public static string GetLogCategory()
    {
        return "SWIPERPG";
    }
    public static string GetLogTime()
    {
        return System.DateTime.Now.ToString("yyyyMMdd-HH:mm:ss.fff");
    }
    public static string GetLogPlayTime()
    {
        // TimeSpan.Minutes and Seconds exclude hours, so subtracting them leaves whole hours. For
        // example, 3725s gives (3725-5-120)/3600 = 1, formatted as "1h:02m:05s".
        TimeSpan t = TimeSpan.FromSeconds(GenericProgressData.Instance.playDuration);
        int hour = (int)((GenericProgressData.Instance.playDuration - t.Seconds - (60 * t.Minutes)) / 3600);
        return string.Format("{0:D1}h:{1:D2}m:{2:D2}s", hour, t.Minutes, t.Seconds);
    }
    public static void PageEventLog(string page)
    {
        GoogleAnalyticsHelper.LogEvent("SwipeRPG", GetLogCategory(), GetLogTime()+">"+page, UDID.GetUDID());
    }
    public static void ExitLog()
    {
        GoogleAnalyticsHelper.LogEvent("SwipeRPG", GetLogCategory(), GetLogTime() + ">exit_running_time_" + GetLogFixedTime(), UDID.GetUDID());
    }

    #endregion
}
