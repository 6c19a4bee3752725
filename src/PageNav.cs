/*
 * Base for menu-style pages. It builds a full-screen background, a scroll container, translucent
 * top and bottom bands of height bandSize, a title in the top band, a Back button in the bottom
 * band and an optional right button. A screen resize only marks the layout dirty, and Layout then
 * recomputes every position from the screen size. Back and Escape return to the previous stacked
 * page through Main.PopFade.
 */
using System.Collections.Generic;
using UnityEngine;

public class PageNav : Page
{
    /// <summary>
    /// bandSize is the height of both bands. Subclasses use it to offset content and size scroll
    /// areas.
    /// </summary>
    public static float bandSize = 35;

    protected FScrollContainer _scrollContainer;
    protected FPseudoHtmlText _pseudoHtml;
    protected List<FSizedContainer> _listContainers;

    protected FSliceButton _back;
    protected FSliceButton _rightButton;

    protected FLabel _title;
    protected FSprite _bg;
    protected FSprite _bgTop;
    protected FSprite _bgBottom;
    protected float _backMargin = 0;
    protected float _interfaceSize = 0;

    protected bool _firstLayout = true;

    public override void HandleAddedToStage()
    {
        // Page.HandleAddedToStage subscribes HandleUpdate, once.
        Futile.screen.SignalResize += HandleResize;
        base.HandleAddedToStage();
    }
    public override void HandleRemovedFromStage()
    {
        Futile.screen.SignalResize -= HandleResize;
        base.HandleRemovedFromStage();
    }
    public override void Start()
    {
        // Children are added in draw order, so the bands, title and buttons render over the
        // scrolled content.
        SetSizes();
        _bg = new FSprite("Atlases/menus0_White");
        _bg.color = PageGame.BG_NIGHT_COLOR;
        AddChild(_bg);

        _scrollContainer = new FScrollContainer(10, 10);
        _scrollContainer.SetContentSize(10, 10);
        AddChild(_scrollContainer);

        _bgTop = new FSprite("Atlases/menus0_White");
        _bgTop.color = PageGame.BG_DAY_COLOR;
        _bgTop.alpha = 0.75f;
        AddChild(_bgTop);

        _bgBottom = new FSprite("Atlases/menus0_White");
        _bgBottom.color = PageGame.BG_DAY_COLOR;
        _bgBottom.alpha = 0.75f;
        AddChild(_bgBottom);

        _title = new FLabel("trajan", string.Empty, Config.bigTextParams);
        AddChild(_title);
        // Each channel is 170/256, about 0.66, a mid grey.
        _title.color = new Color(170.0f / 256, 170.0f / 256, 170.0f / 256);

        _back = PageGame.GetMenuButton("Back", HandleBack) as FSliceButton;
        AddChild(_back);

        _particles = new FParticleSystem(Config.PARTICLES_MAX);
        AddChild(_particles);

        // Forces the first layout. HandleResizeCheck passes because the cached size starts at 0.
        HandleResize(true);
    }
    protected virtual void SetupRightButton(string text, FSliceButton.FSliceButtonSignalDelegate action)
    {
        _rightButton = PageGame.GetMenuButton(text, action) as FSliceButton;
        AddChild(_rightButton);
    }
    public override void HandleResize(bool wasOrientationChange)
    {
        // Layout is requested only when the screen size really changed.
        if (!HandleResizeCheck()) return;
        SetNeedLayout();
    }
    public override bool Layout()
    {
        _scrollContainer.SetSize(Futile.screen.width, Futile.screen.height);
        // Runs once, after the container has its size, and moves the content by a very large
        // negative offset in zero time.
        if (_firstLayout == true)
        {
            _firstLayout = false;
            _scrollContainer.MoveContentBy(new Vector2(-1000000.0f, -1000000.0f), 0);
        }


        // Places the button's left edge at the screen's left edge plus _backMargin, vertically
        // centred in the bottom band. For example, a 480-wide screen and a 100-wide button at
        // scale 1 give x = -240+50 = -190.
        _back.x = -Futile.screen.halfWidth + (_back.width * _back.scale * 0.5f) + _backMargin;
        _back.y = -Futile.screen.halfHeight + bandSize * 0.5f;

        if (_rightButton != null)
        {
            _rightButton.x = Futile.screen.halfWidth - (_rightButton.width * _rightButton.scale * 0.5f) - _backMargin;
            _rightButton.y = -Futile.screen.halfHeight + bandSize * 0.5f;
        }

        _title.x = 0;
        _title.y = Futile.screen.halfHeight - bandSize * 0.5f;
        _title.scale = 1.25f;

        _bgTop.y = Futile.screen.halfHeight - bandSize * 0.5f;
        // A sprite scaled to bandSize by the screen width fills the top band.
        _bgTop.scaleY = bandSize / _bgTop.textureRect.height;
        _bgTop.scaleX = Futile.screen.width / _bgTop.textureRect.width;

        _bgBottom.y = -Futile.screen.halfHeight + bandSize * 0.5f;
        _bgBottom.scaleY = bandSize / _bgBottom.textureRect.height;
        _bgBottom.scaleX = Futile.screen.width / _bgBottom.textureRect.width;

        _bg.scaleX = Futile.screen.width / _bg.textureRect.width;
        _bg.scaleY = Futile.screen.height / _bg.textureRect.height;

        base.Layout();

        return false;
    }
    protected virtual void HandleBack(FSliceButton button)
    {
        // Ignored while a transition away is already running, so repeated presses cannot pop
        // twice.
        if (exiting) return;
        Main.instance.PopFade();
    }
    protected override void CheckKeyboard()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes a long-enough contextual popup first. Otherwise it acts as Back
            // instead of quitting, and returning here skips the base quit check.
            if (!ContextualPopupManager.Instance.HideIfMinimumDisplayDuration()) HandleBack(null);
            return;
        }

        base.CheckKeyboard();
    }
}
