using System;
using UnityEngine;

// A two-leaf door used for screen transitions, which can display a popup once closed.
public class FDoor : FContainer
{
    #region Privates members

    /// <summary>
    /// Each leaf sits inside its own side container together with that side's background fill.
    /// Moving a side container moves both.
    /// </summary>
    private FSprite _leftDoor;
    private FSprite _rightDoor;

    private FContainer _leftSide;
    private FContainer _rightSide;

    // Can attach a popup displayed on the closed door.
    private DoorPopup _popup;

    private FDoorState _state;

    private GoTween _leftAnim;
    private GoTween _rightAnim;

    protected Color _bgColor;
    protected bool _fullBg;
    protected float _bgOutMargin;

    public bool transitionAutoOpen;

    protected bool _transition;
    protected Action<FDoor> _transitionAction;

    #endregion

    #region Public methods

    /// <summary>
    /// Uses a default outer margin of 4 for the full background.
    /// </summary>
    public FDoor(string elementName, Color bgColor, bool fullBg, DoorPopup popup = null) : this(elementName, bgColor, fullBg, 4.0f, popup) {}

    public FDoor(string elementName, Color bgColor, bool fullBg, float bgOutMargin, DoorPopup popup = null)
    {
        // This option helps making sure the side background fills everything in case.
        _bgOutMargin = bgOutMargin;

        _bgColor = bgColor;
        _fullBg = fullBg;
        _popup = popup;

        if (_popup != null)
        {
            // The back-reference lets the popup open the door on Hide and take its size from the
            // write zone.
            _popup.door = this;
        }

        // The leaves are the left and right halves (0–0.5 and 0.5–1 across the width) of the same
        // element.
        _leftDoor = new FSubSprite(elementName, new Rect(0, 0, 0.5f, 1));
        _rightDoor = new FSubSprite(elementName, new Rect(0.5f, 0, 0.5f, 1));
        _leftSide = new FContainer();
        // The leaves are not added here. Update adds them after the fills so they draw on top.
        AddChild(_leftSide);
        _rightSide = new FContainer();
        AddChild(_rightSide);

        // Initial update
        Update();
    }

    protected void CancelAnims()
    {
        if (_leftAnim != null)
        {
            _leftAnim.destroy();
            _leftAnim = null;
        }
        if (_rightAnim != null)
        {
            _rightAnim.destroy();
            _rightAnim = null;
        }
    }

    #endregion

    #region Accessors

    public Rect DoorWriteZone()
    {
        // The zone is in closed-door coordinates. It is inset by 40 at each side, and 80 comes off
        // the top only. For example, 300×600 leaves at scale 1 give x -260, y -300, 520×520,
        // centred at (0, -40).
        float margin = 40f * _leftDoor.scaleX;
        float margin2 = 80f * _leftDoor.scaleY;
        Rect result = new Rect(
            -_leftDoor.textureRect.width * _leftDoor.scaleX + margin,
            -_leftDoor.textureRect.height * 0.5f * _leftDoor.scaleY,
            
            _leftDoor.textureRect.width * _leftDoor.scaleX + _rightDoor.textureRect.width * _rightDoor.scaleX - 2 * margin,
            _leftDoor.textureRect.height * _leftDoor.scaleY - margin2
            );

        return result;
    }

    #endregion

    #region Auto

    // When changing layout, the game will call this method to instantly update design.
    // Running animations are cancelled.
    public void Update()
    {
        // A half-done move is snapped to its destination, so the layout below always lands on a
        // rest position; the move's completion (popup, transition action, removal) still runs.
        CancelAnims();

        // Reset position
        if (_state == FDoorState.Closing)
        {
            HandleClosed(null);
        }
        else if (_state == FDoorState.Opening)
        {
            HandleOpened(null);
        }

        // Side fill
        _leftSide.RemoveAllChildren();
        _rightSide.RemoveAllChildren();

        // Doors may have width smaller than screen.
        // This covers both modes.
        float f = Futile.screen.halfWidth / Futile.screen.height;
        float f2 = _leftDoor.textureRect.width / _leftDoor.textureRect.height;
        FSprite sprite;
        Color color = _bgColor;
        float f4 = 1.0f;

        if (f2 > f)
        {
            // For example, a 1024-wide screen and 600-wide leaf give scale 512/600, about 0.853.
            _leftDoor.scale = Futile.screen.halfWidth / _leftDoor.textureRect.width;
            _rightDoor.scale = _leftDoor.scale;

            // The leaf's inner edge lands at halfWidth/2 within its container, which is the screen
            // centre once the container sits at -halfWidth/2.
            _leftDoor.x = Futile.screen.halfWidth * 0.5f - _leftDoor.textureRect.width * _leftDoor.scaleX * 0.5f;
            _rightDoor.x = -Futile.screen.halfWidth * 0.5f + _rightDoor.textureRect.width * _rightDoor.scaleX * 0.5f;
        }
        else
        {
            // For example, 768/800 = 0.96, so a 400-wide leaf is drawn 384 wide.
            _leftDoor.scale = Futile.screen.height / _leftDoor.textureRect.height;
            _rightDoor.scale = _leftDoor.scale;

            _leftDoor.x = Futile.screen.halfWidth * 0.5f - _leftDoor.textureRect.width * _leftDoor.scaleX * 0.5f;
            _rightDoor.x = -Futile.screen.halfWidth * 0.5f + _rightDoor.textureRect.width * _rightDoor.scaleX * 0.5f;
        }

        if (_fullBg)
        {
            // Left : the space outside the door rectangle, on left
            sprite = new FSprite("Futile_White");
            sprite.color = color;
            sprite.alpha = f4;
            _leftSide.AddChild(sprite);
            // Width is halfWidth plus the margin, and x is shifted outward by half the margin. The
            // extra therefore falls on the outer edge, while the inner edge stays at the screen
            // centre.
            sprite.scaleX = (Futile.screen.halfWidth + _bgOutMargin) / sprite.textureRect.width;
            sprite.scaleY = (Futile.screen.height + 2 * _bgOutMargin) / sprite.textureRect.height;
            sprite.x = - _bgOutMargin * 0.5f;
            // Right : the space outside the door rectangle, on right
            sprite = new FSprite("Futile_White");
            sprite.color = color;
            sprite.alpha = f4;
            _rightSide.AddChild(sprite);
            sprite.scaleX = (Futile.screen.halfWidth + _bgOutMargin) / sprite.textureRect.width;
            sprite.scaleY = (Futile.screen.height + 2 * _bgOutMargin) / sprite.textureRect.height;
            sprite.x = _bgOutMargin * 0.5f;

        }
        else if (f2 > f)
        {
            // This is the height of each band above and below the leaf. For example, screen 768
            // and leaf 600 give 84, centred at 384 - 42 = 342.
            float f5 = (Futile.screen.height - _leftDoor.textureRect.height * _leftDoor.scaleY) * 0.5f;
            // Left, borders : the space outside the door rectangle, on top
            sprite = new FSprite("Futile_White");
            sprite.color = color;
            sprite.alpha = f4;
            _leftSide.AddChild(sprite);
            sprite.scaleX = Futile.screen.halfWidth / sprite.textureRect.width;
            sprite.scaleY = f5 / sprite.textureRect.height;
            sprite.y = Futile.screen.halfHeight - f5 * 0.5f;
            // Left, borders : the space outside the door rectangle, on bottom
            sprite = new FSprite("Futile_White");
            sprite.color = color;
            sprite.alpha = f4;
            _leftSide.AddChild(sprite);
            sprite.scaleX = Futile.screen.halfWidth / sprite.textureRect.width;
            sprite.scaleY = f5 / sprite.textureRect.height;
            sprite.y = -Futile.screen.halfHeight + f5 * 0.5f;
            // Right, borders : the space outside the door rectangle, on top
            sprite = new FSprite("Futile_White");
            sprite.color = color;
            sprite.alpha = f4;
            _rightSide.AddChild(sprite);
            sprite.scaleX = Futile.screen.halfWidth / sprite.textureRect.width;
            sprite.scaleY = f5 / sprite.textureRect.height;
            sprite.y = Futile.screen.halfHeight - f5 * 0.5f;
            // Right, borders : the space outside the door rectangle, on bottom
            sprite = new FSprite("Futile_White");
            sprite.color = color;
            sprite.alpha = f4;
            _rightSide.AddChild(sprite);
            sprite.scaleX = Futile.screen.halfWidth / sprite.textureRect.width;
            sprite.scaleY = f5 / sprite.textureRect.height;
            sprite.y = -Futile.screen.halfHeight + f5 * 0.5f;
        }
        else
        {
            // This is the width of the outer band. For example, 512 - 384 = 128, placed flush
            // against the screen edge.
            float width2 = Futile.screen.halfWidth - _leftDoor.textureRect.width * _leftDoor.scaleX;
            // Left : the space outside the door rectangle, on left
            sprite = new FSprite("Futile_White");
            sprite.color = color;
            sprite.alpha = f4;
            _leftSide.AddChild(sprite);
            sprite.scaleX = width2 / sprite.textureRect.width;
            sprite.scaleY = Futile.screen.height / sprite.textureRect.height;
            sprite.x = -Futile.screen.halfWidth * 0.5f + sprite.textureRect.width * sprite.scaleX * 0.5f;
            // Right : the space outside the door rectangle, on right
            sprite = new FSprite("Futile_White");
            sprite.color = color;
            sprite.alpha = f4;
            _rightSide.AddChild(sprite);
            sprite.scaleX = width2 / sprite.textureRect.width;
            sprite.scaleY = Futile.screen.height / sprite.textureRect.height;
            sprite.x = Futile.screen.halfWidth * 0.5f - sprite.textureRect.width * sprite.scaleX * 0.5f;
            
        }

        // Add both doors
        _leftSide.AddChild(_leftDoor);
        _rightSide.AddChild(_rightDoor);

        // Closed puts the sides at ±halfWidth/2, so the leaves meet at the centre. Opened is one
        // half-screen further out, fully off screen.
        if (_state == FDoorState.Closed)
        {
            _leftSide.x = (-Futile.screen.halfWidth * 0.5f);
            _rightSide.x = (Futile.screen.halfWidth * 0.5f);
        }
        else if (_state == FDoorState.Opened)
        {
            _leftSide.x = (-Futile.screen.halfWidth * 1.5f);
            _rightSide.x = (Futile.screen.halfWidth * 1.5f);
        }
    }

    public void Open()
    {
        // Calling Open while Closing reverses from the current position, because the tweens target
        // absolute x.
        if (_state == FDoorState.Opening || _state == FDoorState.Opened)
        {
            return;
        }

        CancelAnims();

        _state = FDoorState.Opening;
        float delay = 0;
        if (_popup != null)
        {
            // The leaves wait for the popup's 0.25 s fade. Clearing _popup keeps a later Close
            // from showing it again.
            delay += 0.25f;
            FxUtils.FadeOut(_popup, 0.25f, true);
            _popup = null;
        }
        // Only the left tween reports completion. Both tweens share duration and delay, so they
        // finish together.
        GoTweenConfig config = new GoTweenConfig().floatProp("x", (-Futile.screen.halfWidth) * 1.5f, false).onComplete(HandleOpened);
        config.setEaseType(GoEaseType.ExpoIn);
        config.delay = delay;
        _leftAnim = Go.to(_leftSide, 0.5f, config);
        GoTweenConfig config2 = new GoTweenConfig().floatProp("x", (Futile.screen.halfWidth) * 1.5f, false);
        config2.setEaseType(GoEaseType.ExpoIn);
        config2.delay = delay;
        _rightAnim = Go.to(_rightSide, 0.5f, config2);
    }

    protected void HandleOpened(AbstractGoTween tween)
    {
        CancelAnims();
        _state = FDoorState.Opened;

        // Post transition nuking
        if (_transition)
        {
            // A transition door removes itself once reopened.
            _transition = false;
            RemoveFromContainer();
        }
    }

    public void Close()
    {
        if (_state == FDoorState.Closing || _state == FDoorState.Closed)
        {
            return;
        }

        CancelAnims();

        _state = FDoorState.Closing;

        GoTweenConfig config = new GoTweenConfig().floatProp("x", -Futile.screen.halfWidth * 0.5f, false).onComplete(HandleClosed);
        config.setEaseType(GoEaseType.ExpoIn);
        _leftAnim = Go.to(_leftSide, 0.5f, config);

        GoTweenConfig config2 = new GoTweenConfig().floatProp("x", Futile.screen.halfWidth * 0.5f, false);
        config2.setEaseType(GoEaseType.ExpoIn);
        _rightAnim = Go.to(_rightSide, 0.5f, config2);
    }

    protected void HandleClosed(AbstractGoTween tween)
    {
        CancelAnims();
        _state = FDoorState.Closed;

        // Here are all cool doors effects on closing
        ShakeUtil.Go(Futile.stage, 0.4f, 3f);

        // Attaching popup ?
        if (_popup != null)
        {
            AddChild(_popup);
            // The popup is centred in the write zone, for example (0, -40) in the zone example
            // above.
            Rect popupWriteRect = DoorWriteZone();
            _popup.x = popupWriteRect.center.x;
            _popup.y = popupWriteRect.center.y;
            _popup.alpha = 0;
            FxUtils.FadeIn(_popup, 0.25f);
        }

        // Post transition auto open
        if (_transition)
        {
            // The closed door stays shown 0.9 s before the action runs.
            Futile.instance.StartDelayedCallback(TransitionAction, 0.9f);
        }

        ClosedParticles();
    }

    protected void TransitionAction()
    {
        // This public flag is set before the action runs, so the action can override it either
        // way. With a popup it starts false, and the popup's Hide then opens the door.
        transitionAutoOpen = true;

        // Popup can prevent door from opening automatically
        if (_popup != null)
        {
            transitionAutoOpen = false;
        }

        if (_transitionAction != null)
        {
            _transitionAction(this);
            _transitionAction = null;
        }

        // Transition opening : usually want the door to open immediately
        if (transitionAutoOpen)
        {
            // Opens 0.5 s after the action.
            Futile.instance.StartDelayedCallback(Open, 0.5f);
        }
    }

    protected void ClosedParticles()
    {
        /*
         * A burst of meteor particles spreading from the middle of the closed door.
         */
        for (float i = 0.0f; i < 25; i++) {
            FSprite particleSprite = new FSprite("pmeteor");
            particleSprite.scale = 0;
            particleSprite.y = RXRandom.Range(-Futile.screen.halfHeight, Futile.screen.halfHeight);
            particleSprite.alpha = 0.7f;
            GoTweenConfig config;
            // The angle is 0 or -π, so cos gives ±1 and sin about 0, making the motion horizontal.
            // The rotation of 0 or 180 degrees points the sprite along its motion.
            float rot0 = RXRandom.Float() < 0.5f ? -Mathf.PI : 0; // The particle goes either to the left or to the right
            particleSprite.rotation = -rot0 * 180.0f / Mathf.PI;
            float dlength = RXRandom.Range(10f, 40f);

            // The target scale depends on Config.tileSize. Left at 0, every particle would stay at
            // scale 0.
            if (Config.tileSize == 0)
            {
                Page.BaseSetSizes();
            }

            // Grows from 0 to between a quarter and 0.8 of a tile width.
            float scale = RXRandom.Range(Config.tileSize * 0.25f, Config.tileSize * 0.8f) / particleSprite.textureRect.width;
            float duration = RXRandom.Range(0.6f, 0.8f);
            config = new GoTweenConfig()
                .floatProp("x", Mathf.Cos(rot0) * dlength, true)
                .floatProp("y", Mathf.Sin(rot0) * dlength, true)
                .floatProp("scale", scale)
                .setEaseType(GoEaseType.ExpoOut);
            Go.to(particleSprite, duration, config);
            // Start fade a little later
            config = new GoTweenConfig()
                .floatProp("alpha", 0.0f)
                .setEaseType(GoEaseType.Linear).onComplete(FxHelper.Instance.RemoveFromContainer);
            // The fade starts 0.1 s late and lasts duration - 0.1, so both tweens end together.
            // Its completion removes the sprite.
            config.delay = 0.1f;
            Go.to(particleSprite, duration - config.delay, config);
            
            // Particles go on the stage, not the door, so they outlive the door's removal.
            Futile.stage.AddChild(particleSprite);
        }
    }

    public void StartSequenceTransition(Action<FDoor> action)
    {
        // Ignored while a transition runs or unless the door is fully Opened.
        if (_transition)
        {
            return;
        }
        if (_state != FDoorState.Opened)
        {
            return;
        }
        // Shuting the thing, then afterwards the shutting callback will open it again.
        _transition = true;
        _transitionAction = action;
        Close();
    }

    /// <summary>
    /// A facility chained method to create a door and transition directly from it.
    /// </summary>
    /// <returns>The transition.</returns>
    /// <param name="elementName">Element name.</param>
    /// <param name="bgColor">Background color.</param>
    /// <param name="fullBg">If set to <c>true</c> full background.</param>
    /// <param name="action">Action.</param>
    /// <param name="popup">Popup.</param>
    public static FDoor DoorTransition(string elementName, Color bgColor, bool fullBg, Action<FDoor> action, DoorPopup popup = null)
    {
        FDoor o = new FDoor(elementName, bgColor, fullBg, popup);
        Futile.stage.AddChild(o);
        // The transition starts only if the new door's initial state is Opened. Otherwise the door
        // is added to the stage and stays as it is.
        o.StartSequenceTransition(action);
        return o;
    }

    #endregion
}
