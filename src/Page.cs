/*
 * Base class for every screen. While a page is on the stage, its HandleUpdate runs each Futile
 * update and checks the keyboard, where Escape quits unless it closes a contextual popup. Pages
 * route particles to their own system or to Main's shared one. LockScreen places a full-screen
 * empty button over the page. HandleResizeCheck caches the screen size so subclasses lay out only
 * when it changes. Bye, Start and HandleResize are hooks that Main calls during navigation.
 */
using UnityEngine;

public class Page : FLayoutContainer, IBye
{
	/// <summary>
	/// exiting is set by Main when a transition away starts, and cleared if the page is resumed
	/// from the stack.
	/// </summary>
	public bool exiting = false;
    public bool willBeAbandonned = false;
    public FContainer additiveShaderContainer;

    protected FParticleSystem _particles;
    protected FParticleSystem _particlesGravity;

    protected FEmptyButton _lockScreenButton;

    protected float oldWidth;
    protected float oldHeight;
	
	public virtual void Bye()
    {
        willBeAbandonned = true;
    }
    public void ParticleAdd(FParticleDefinition def, bool forceParticlesOnStage = false)
    {
        // With no page-level system, or when forced, the particle goes to Main's stage-wide
        // system.
        if (_particles == null || forceParticlesOnStage)
        {
            Main.instance.particles.AddParticle(def);
        }
        else
        {
            _particles.AddParticle(def);
        }
    }
    public void ParticleGravtyAdd(FParticleDefinition def)
    {
        if(_particlesGravity != null)
        {
            _particlesGravity.AddParticle(def);
        }
    }
    /// <summary>
    /// Repeated calls with the same value do nothing. Only one lock button exists at a time.
    /// </summary>
    public void LockScreen(bool b)
    {
        if (b)
        {
            if (_lockScreenButton == null)
            {
                _lockScreenButton = new FEmptyButton(Futile.screen.width, Futile.screen.height);
                AddChild(_lockScreenButton);
            }
        }
        else
        {
            if (_lockScreenButton != null)
            {
                _lockScreenButton.RemoveFromContainer();
                _lockScreenButton = null;
            }
        }
    }
    public override void HandleAddedToStage()
    {
        Futile.instance.SignalUpdate += HandleUpdate;
        base.HandleAddedToStage();
    }
    public override void HandleRemovedFromStage()
    {
        Futile.instance.SignalUpdate -= HandleUpdate;
        base.HandleRemovedFromStage();
    }
    protected bool HandleResizeCheck()
    {
        // On the first call the cached size is 0, so the first check always reports a change.
        if (oldWidth == Futile.screen.width && oldHeight == Futile.screen.height) return false;
        oldWidth = Futile.screen.width;
        oldHeight = Futile.screen.height;
        if (_lockScreenButton != null) _lockScreenButton.SetSize(Futile.screen.width, Futile.screen.height);
        return true;
    }
    public virtual void HandleResize(bool wasOrientationChange)
    {
    }
    public virtual void Start()
    {
    }
    public static void BaseSetSizes()
    {
        // Four tiles plus 60 units of margin fit the shorter side. For example, a short side of
        // 540 gives (540-60)/4 = 120. tileSize comes out equal to fullTileSize, because the
        // subtracted term is multiplied by 0.
        float minSize = Mathf.Min(Futile.screen.width, Futile.screen.height);
        Config.fullTileSize = (minSize - 60.0f) / 4;
        Config.tileSize = Config.fullTileSize - (0.0f * Futile.resourceScale / Futile.displayScale);
    }
    protected virtual void SetSizes()
    {
        BaseSetSizes();
    }
    protected virtual void HandleUpdate()
    {
        CheckKeyboard();
    }
    protected virtual void CheckKeyboard()
    {
        // Any key other than a mouse button or Escape closes a contextual popup that has been shown
        // long enough.
        if (Input.anyKeyDown && !Input.GetKeyDown(KeyCode.Escape) && !Input.GetKeyDown(KeyCode.Mouse0) && !Input.GetKeyDown(KeyCode.Mouse1) && !Input.GetKeyDown(KeyCode.Mouse2) && !Input.GetKeyDown(KeyCode.Mouse3))
        {
            ContextualPopupManager.Instance.HideIfMinimumDisplayDuration();
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes a contextual popup that has been shown long enough. Otherwise it quits
            // the application.
            if (!ContextualPopupManager.Instance.HideIfMinimumDisplayDuration())
            {
                Application.Quit();
            }
        }
    }
}
