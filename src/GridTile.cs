/*
 * Represents one occupant of a Grid cell as a Futile container. It holds a scaled visual node
 * inside an inner container, an optional background sprite kept in the grid's background layer,
 * and a shadow source, and SynchronizeNodes keeps all three aligned with it. GoTo or Fall sets a
 * goal from grid coordinates and registers the tile with the grid's small-move list. SmallMove is
 * then called repeatedly as a damped spring until the tile settles and returns true. Per-turn
 * flags support line-swipe merging and fighting, while tiles serialize to version, type0 and type1
 * integers that GetGridTile turns back into the matching subclass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class GridTile : FContainer, IBye
{
	/// <summary>
	/// Fraction of the remaining vertical distance to the goal that GetGlobalAttackPos adds, so the
	/// attack point lies three quarters of the way from a falling tile's current height to its
	/// goal.
	/// </summary>
	static public float fallingPosAverageRatio = 0.75f;

    protected FContainer _container0; //HACK: Add that fContainer to force rendering of py in correct order.

    /// <summary>
    /// Visual node set by SetNode; it lives inside _container0 and is scaled so its width matches
    /// Config.tileSize.
    /// </summary>
    protected FNode _node;
    protected float _nodeWidth;
    protected Grid _grid;
    protected int _r;
    protected int _c;

    public int leftBorder;
    public int rightBorder;
    public int topBorder;
    public int bottomBorder;

    /// <summary>
    /// _type0 selects the subclass in GetGridTileFromType and _type1 is a per-subclass value; Match
    /// and CanMergeOnTile require both to be equal.
    /// </summary>
    protected TileType _type0;
    protected int _type1;

    /// <summary>
    /// Target position taken from the grid, the point SmallMove pulls the tile toward.
    /// </summary>
    protected float _xGoal;
    protected float _yGoal;

    static public float ySpeedStart = -4;
    static public float ySpeedMax = -10;

    protected float _xSpeed;
    protected float _ySpeed;

    protected bool _alreadyFelt;

    /// <summary>
    /// Touch area, set to a tile-sized square around the goal by SetHitRect. SetOutOfGrid parks it
    /// at -1000000 with zero size, and SmallMove takes that as the sign to rebuild it once the tile
    /// settles.
    /// </summary>
    protected Rect _hitRect;

    protected bool _enabled;

    static protected Color _disabledColor = new Color(0.4f , 0.4f , 0.4f);
    static public float OVERLAY_TEXT_ALPHA = 1;

    /// <summary>
    /// Background sprite. It is added to the grid's tile-background layer, not to this container,
    /// so SynchronizeNodes must move it by hand; _bgAnimIn and _bgAnimOut are grow and shrink
    /// tweens still running on background sprites.
    /// </summary>
    protected FSprite _bg;
    protected GoTween _bgAnimOut;
    protected GoTween _bgAnimIn;
    /// <summary>
    /// Upper bound in seconds of the random wait SetBgWithDelay uses before showing a background.
    /// </summary>
    static public float DrawBgMaxDelay = 0.2f;

    protected FNode _overlay;

    protected float _glowAlphaMaxRatio = 1.75f;

    protected bool _inRemovingQueue;
    protected bool _blowOut;

    public CircleShadowSource shadowSource;

    /// <summary>
    /// Glow state: alpha oscillates as center + sin(offset + angle) * radius, while center and
    /// radius ease toward their goals during a transition.
    /// </summary>
    protected FSprite _glowSprite;
    protected bool _glowOscillating;
    protected float _glowAlphaCenterGoal;
    protected float _glowAlphaRadiusGoal;
    protected bool _oscilateTransitionOn;
    protected float _glowAlphaAngle;
    protected float _glowAlphaAngleSpeed;
    protected float _glowAlphaCenter;
    protected float _glowAlphaRadius;
    protected float _glowAlphaAngleOffset;

    protected bool _pushed;

    /// <summary>
    /// Pending delayed call from SetBgWithDelay; SetBg, a new SetBgWithDelay and CleanBeforeExit
    /// cancel it.
    /// </summary>
    protected FDelayedCallback _setBgDelay;

    /// <summary>
    /// Breathing parameters computed in UpdateAfterChangeInGrid from the goal's distance to the
    /// grid origin.
    /// </summary>
    protected float _centerToTileDist;
    protected float _breathScaleRadius;
    protected Vector2 _breathDir;

    /// <summary>
    /// Extra scale added in Breath, decaying by 10% per call.
    /// </summary>
    protected float _bumpScale;

    /// <summary>
    /// Multiplier on SmallMove displacement: 1 normally, 0.05 in slow motion.
    /// </summary>
    protected float _motionRatio = 1;

    /// <summary>
    /// Overshoot stop: -1 means none and -2 asks GoTo to pick a direction. Any other value indexes
    /// Grid.DIRECTIONS, with _limitVal the coordinate on that axis where the tile is stopped.
    /// </summary>
    protected bool _limitReached;
    protected float _limitVal;
    protected int _limitDir = -1;

    //Simulation line swaping
    public GridTile tileToFightWith;
    public GridTile mergedIntoTile;

    public bool attackerInTurn;
    public bool foughtInTurn;
    public bool movedInTurn;
    public bool swipeDone;

    public bool mergedInTurn;

    public bool merging;
    public GridTile tileToMergeWith;

    public string soundToPlayBeforeReachingGoal;

	/// <summary>
	/// Number of consecutive SmallMove calls within 1 unit of the goal still needed before the tile
	/// snaps to it and reports itself settled.
	/// </summary>
	protected int _smallStableCountdown = 10;

    public bool canFall = true;

    /// <summary>
    /// Cap on squared speed for hit sounds; TileHitSound divides by it to get a volume between 0
    /// and 1.
    /// </summary>
    private const float HIT_SOUND_MAX_SPEED = 2500000f;

    /// <summary>
    /// Creates the inner container first so SetNode always has a parent for the node. The shadow
    /// source is made only when a grid is given; otherwise the grid setter makes it later.
    /// </summary>
    public GridTile(Grid grid , int r , int c)
    {
		_container0 = new FContainer();
		AddChild(_container0);

		_grid = grid;
        _r = r;
        _c = c;
        _enabled = true;
        SetShadowSource();
    }

    /// <summary>
    /// Called by DeserializeSuite with the type1 it read, before the view is built.
    /// </summary>
    public virtual void InitType(int t)
    {
        _type1 = t;
    }

    public virtual void CreateViewHierarchy()
    {

    }

    public FNode node
    {
        get { return _node; }
    }

    public float nodeWidth
    {
        get { return _nodeWidth; }
    }

	/// <summary>
	/// Radius is half the grid's tile size. An existing source is kept, so at most one is made per
	/// tile.
	/// </summary>
	protected void SetShadowSource()
	{
        if(_grid != null && shadowSource == null)
        {
		    shadowSource = new CircleShadowSource(_grid.page.lightSourceShadow , _grid.tileSize * 0.5f);
        }
	}

	public Grid grid
	{
		get { return _grid; }
		// Assigning a grid to a tile built without one also creates its shadow source.
		set 
		{
			_grid = value;
			SetShadowSource();
		}
	}

	public bool enabled
	{
		get { return _enabled; }
	}

    public bool inRemovingQueue
    {
        get
        {
            return _inRemovingQueue;
        }

        set
        {
            _inRemovingQueue = value;
        }
    }

    public bool blowOut
    {
        get
        {
            return _blowOut;
        }

        set
        {
            _blowOut = value;

        }
    }

    public virtual string PointsPostFix()
    {
        return "";
    }
		
    // Clean up objects in your tiles
    public virtual void Bye()
    {

    }

	/// <summary>
	/// Builds a container holding a shadow copy offset by (4, -4) and a glow sprite named with
	/// "_glow" appended. The shadow sprite's texture width sets the scale, and SetGroupCountGlow(0)
	/// starts the glow hidden.
	/// </summary>
	protected void SetSpriteWithGlow(string name)
	{
		FContainer c = new FContainer();

		FSprite shadowSprite = new FShadowSprite(name, 4 , -4);
		c.AddChild(shadowSprite);

		_glowSprite = new FSprite(name + "_glow");
		c.AddChild(_glowSprite);

		SetNode(c , shadowSprite.textureRect.width);

        SetGroupCountGlow(0);
	}

    /// <summary>
    /// Counts of 3 or less hide the glow; if it was oscillating, center and radius ease down to 0
    /// so the transition handler can stop the oscillation.
    /// </summary>
    protected virtual void SetGroupCountGlow(int c)
    {
        if(c > 3)
        {
            // On first activation the tile subscribes to the per-frame oscillation and starts from
            // zero alpha, so the glow fades in through the transition instead of popping.
            if(!_glowOscillating)
            {
                _glowOscillating = true;
                Futile.instance.SignalUpdate += HandleGlowOscillate;
                _glowSprite.alpha = 0;
                _glowAlphaRadius = _glowAlphaCenter = 0;
            }

            _glowSprite.isVisible = true;

            // Glow strength grows with the count and caps at 0.5 from a count of 10. For c = 6:
            // 0.3, max 0.525, center goal 0.4125, radius goal 0.1125, so alpha swings between 0.3
            // and 0.525.
            float centerAndRadius = c / 20f;
            if(centerAndRadius > 0.5f)
            {
                centerAndRadius = 0.5f;
            }
            float maxGlow = centerAndRadius * _glowAlphaMaxRatio;
            _glowAlphaCenterGoal = ( centerAndRadius + maxGlow) / 2;
            _glowAlphaRadiusGoal = ( maxGlow - centerAndRadius) / 2;

            float dist = _centerToTileDist;
            float furthestDist = _grid.width * 0.66f;
            // Phase offset grows with distance from the grid origin, so tiles at different
            // distances pulse out of step; a tile two thirds of the grid width away is a full
            // cycle ahead.
            _glowAlphaAngleOffset = Mathf.PI * 2 * dist / furthestDist;

            // Angular speed is π/0.48 ≈ 6.5 rad/s (period 0.96 s) for c = 6 and π/0.4 (period 0.8
            // s) at the cap, so bigger groups pulse faster.
            _glowAlphaAngleSpeed = Mathf.PI / (0.4f + (0.5f - centerAndRadius) * 2 / 5f);

            // The guard keeps the transition handler subscribed only once, since += on an event
            // would add duplicates.
            if(!_oscilateTransitionOn)
            {
                _oscilateTransitionOn = true;
                Futile.instance.SignalUpdate += HandleGlowOscillateTransition;
            }
        }
        else
        {
            if(_glowOscillating)
            {
                _glowAlphaRadiusGoal = _glowAlphaCenterGoal = 0;

                if(!_oscilateTransitionOn)
                {
                    _oscilateTransitionOn = true;
                    Futile.instance.SignalUpdate += HandleGlowOscillateTransition;
                }
            }

            _glowSprite.isVisible = false;
         }
    }

    /// <summary>
    /// Each frame, center and radius close 10% of the remaining gap. Once both are within 0.01 the
    /// handler unsubscribes itself, and when the goal was zero it also stops the oscillation.
    /// </summary>
    protected void HandleGlowOscillateTransition()
    {
        _glowAlphaCenter += (_glowAlphaCenterGoal - _glowAlphaCenter) * 0.1f;
        _glowAlphaRadius += (_glowAlphaRadiusGoal - _glowAlphaRadius) * 0.1f;

        if(Mathf.Abs(_glowAlphaCenter - _glowAlphaCenterGoal) < 0.01f && Mathf.Abs(_glowAlphaRadius - _glowAlphaRadiusGoal) < 0.01f)
        {
            
            if(_glowAlphaCenterGoal == 0 && _glowOscillating)
            {
                _glowOscillating = false;
                Futile.instance.SignalUpdate -= HandleGlowOscillate;
            }
            _oscilateTransitionOn = false;
            Futile.instance.SignalUpdate -= HandleGlowOscillateTransition;
        }
    }

    protected void HandleGlowOscillate()
    {
        // Scaled by Time.deltaTime so the pulse speed does not depend on frame rate.
        _glowAlphaAngle += _glowAlphaAngleSpeed * Time.deltaTime;
        _glowSprite.alpha = _glowAlphaCenter + Mathf.Sin(_glowAlphaAngleOffset + _glowAlphaAngle) * _glowAlphaRadius;
    }

    protected void SetSprite(string name)
    {
		FSprite sprite = new FSprite(name);
		SetNode(sprite , sprite.textureRect.width);
    }

    /// <summary>
    /// Detaches the current node from its parent and forgets it.
    /// </summary>
    protected virtual void ClearNode()
    {
		if(_node != null)
		{
			if(_node.container != null)
			{
				_node.RemoveFromContainer();
			}
			_node = null;
		}
    }

    public virtual void ExplodeFx()
    {
        FxGameUtils.TileExplode(this);
    }

	/// <summary>
	/// Replaces the visual node. The scale maps the node's width to Config.tileSize: a 128-wide
	/// texture at tile size 64 gets 0.5. The node is moved into the inner container and made half
	/// transparent if the tile is disabled.
	/// </summary>
	protected virtual void SetNode(FNode node , float nodeWidth)
	{
        ClearNode();

        _node = node;

		_nodeWidth = nodeWidth;
		
		_node.scale = Config.tileSize / _nodeWidth;

		if(_node != null)
		{
			if(_node.container != null)
			{
				_node.RemoveFromContainer();
			}

            _container0.AddChild(_node);

            if(_enabled)
            {
                _node.alpha = 1;
            }
            else
            {
                _node.alpha = 0.5f;
            }
		}
	}

    public void AddToContainer(FContainer c)
    {
        c.AddChild(this);
    }

    /// <summary>
    /// Origin of an attack effect, in global coordinates. With a column below 0, as after
    /// SetOutOfGrid, it is the tile origin. Otherwise it is shifted vertically toward the goal: a
    /// tile 100 units above its goal gives a point 75 units below its current position.
    /// </summary>
    public Vector2 GetGlobalAttackPos()
    {
        if(_c < 0)
        {
            return LocalToGlobal(Vector2.zero);
        }

        return LocalToGlobal(new Vector2(0 , (_yGoal - _y) * fallingPosAverageRatio));
    }

    /// <summary>
    /// Pushed greys the background. Released restores white only if the tile is enabled, so a
    /// disabled tile stays grey after release.
    /// </summary>
    public virtual void Pushed()
    {
        _pushed = true;
        if(_bg != null)
        {
            _bg.color = _disabledColor;
        }
    }

    public virtual void Released()
    {
        _pushed = false;
        if(_bg != null && _enabled)
        {
            _bg.color = Futile.white;
        }
    }

    /// <summary>
    /// Does nothing when the state is unchanged or the tile is queued for removal. Effects running
    /// on the background are cancelled before its color is set, so they cannot overwrite it; a
    /// pushed tile stays grey when re-enabled.
    /// </summary>
    public virtual void Enable(bool b , bool force = false)
    {
        if(b != _enabled)
        {
            if(_inRemovingQueue)
            {
                return;
            }

            _enabled = b;
			if(_enabled)
			{
				_node.alpha = 1;

                if(_bg != null)
                {
                    FxUtils.CancelActions(_bg);
                    if(!_pushed)
                    {
                        _bg.color = Futile.white;
                    }
                }
			}
			else 
			{
				_node.alpha = 0.5f;

                if(_bg != null)
                {
                    FxUtils.CancelActions(_bg);
                    _bg.color = _disabledColor;
                }
			}
		}
    }

    /// <summary>
    /// The flash overlay is placed at the background's position, in its container, and scaled 5%
    /// above the background's mean scale so it covers the edges; FlashRed does the same tinted red.
    /// </summary>
    public virtual void Flash()
    {
        if(_bg != null)
        {
            FSprite s = new FSprite("flashbg");
            s.SetPosition(_bg.GetPosition());
            s.scale = (_bg.scaleX + _bg.scaleY) * 0.5f * 1.05f;
            FxGameUtils.FlashOver(s , _bg.container , 0.5f);
        }
    }

    public virtual void FlashRed()
    {
        if(_bg != null)
        {
            FSprite s = new FSprite("flashbg");
            s.color = Color.red;
            s.SetPosition(_bg.GetPosition());
            s.scale = (_bg.scaleX + _bg.scaleY) * 0.5f * 1.05f;
            FxGameUtils.FlashOver(s , _bg.container , 0.5f);
        }
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();
    }
		
    public override void HandleRemovedFromStage()
    {
        base.HandleRemovedFromStage();
    }

    protected void HandleUpdate()
    {
	}
		
    /// <summary>
    /// Teardown order: subclass cleanup, animated background shrink, detaching from the parent,
    /// then CleanBeforeExit for update subscriptions and remaining background state.
    /// </summary>
    virtual public void Remove()
    {
        Bye();
        DiscardBg(true);
        RemoveFromContainer();
        CleanBeforeExit();
    }

    virtual public GridTile ReferenceTile()
    {
        return this;
    }

    /// <summary>
    /// True only when both type values are equal.
    /// </summary>
    virtual public bool Match(GridTile tile)
    {
        return _type0 == tile.type0 && _type1 == tile.type1;
    }
		
    virtual public void CleanBeforeExit()
    {
        if(_overlay != null)
        {
            _overlay.RemoveFromContainer();
        }
        _overlay = null;
		if(shadowSource != null)
		{
			shadowSource.Remove();
		}

        // A glow still oscillating or easing stops updating the tile it left.
        Futile.instance.SignalUpdate -= HandleGlowOscillate;
        Futile.instance.SignalUpdate -= HandleGlowOscillateTransition;
        _glowOscillating = _oscilateTransitionOn = false;

        // A delayed SetBg still pending would add a background to a tile no longer on the grid.
        if(_setBgDelay != null)
        {
            Futile.instance.StopDelayedCall(_setBgDelay);
            _setBgDelay = null;
        }

        // After Remove's DiscardBg(true) the background is already shrinking away on its own.
        if(_bg != null)
        {
            DiscardBg(false);
        }
	}
		
    /// <summary>
    /// Any grow or shrink tween still running is finished at once: the grow tween is destroyed and
    /// the shrinking sprite is removed. The current background then either shrinks to zero over 0.2
    /// s and is removed on completion, or is removed now. Either way _bg is null afterward, and a
    /// shrinking sprite is reached only through _bgAnimOut.
    /// </summary>
    virtual public void DiscardBg(bool anim)
    {
        if(_bgAnimIn != null)
        {
            HandleGrowAnimDone(_bgAnimIn);
        }

        if(_bgAnimOut != null)
        {
            HandleByeAnimDone(_bgAnimOut);
        }

        if(_bg != null)
        {
            if(anim)
            {
                GoTweenConfig config = new GoTweenConfig()
                    .floatProp("scaleX" , 0)
                        .floatProp("scaleY" , 0)
                        .onComplete(HandleByeAnimDone);
                config.setEaseType(GoEaseType.SineOut);
                _bgAnimOut = Go.to(_bg , 0.2f , config);
                _bg = null;
            }
            else
            {
                _bg.RemoveFromContainer();
                _bg = null;
            }
        }
    }

    /// <summary>
    /// Completion handler for the shrink tween, also called early by DiscardBg: removes the sprite,
    /// clears the reference and destroys the tween.
    /// </summary>
    public void HandleByeAnimDone(AbstractGoTween tween)
    {
        FSprite v = (tween as GoTween).target as FSprite;
        v.RemoveFromContainer();
        _bgAnimOut = null;
        tween.destroy();
    }

    /// <summary>
    /// Replaces any pending delayed background. The new one appears after a random 0 to
    /// DrawBgMaxDelay seconds, which staggers backgrounds when many tiles get them at once.
    /// </summary>
    public void SetBgWithDelay(FSprite f)
    {
        if(_setBgDelay != null)
        {
            Futile.instance.StopDelayedCall(_setBgDelay);
            _setBgDelay = null;
        }

        _setBgDelay = Futile.instance.StartDelayedCallback(SetBgDelayed , f , RXRandom.Range(0 , DrawBgMaxDelay));
    }

    protected void SetBgDelayed(object f)
    {
        SetBg((FSprite)f , true);
    }

    /// <summary>
    /// A sprite not yet in any container is scaled to the tile size and put in the grid's
    /// background layer; a sprite that already has a parent keeps its scale and parent. Animated
    /// growth stores the final scale, starts at 0 and tweens back over 0.45 s with an elastic ease.
    /// The final SynchronizeNodes places the sprite at the tile.
    /// </summary>
    public void SetBg(FSprite f , bool animated)
    {
        if(_setBgDelay != null)
        {
            Futile.instance.StopDelayedCall(_setBgDelay);
            _setBgDelay = null;
        }

        DiscardBg(true);

        _bg = f;

        if(_bg.container == null)
        {
            _bg.scale = Config.tileSize / _bg.textureRect.width;
            _grid.AddInTilesBgs(_bg);
        }

        if(!_enabled)
        {
            _bg.color = _disabledColor;
        }

		if(animated)
		{
			float scaleX = _bg.scaleX;
			float scaleY = _bg.scaleY;

			_bg.scaleX = 0;
			_bg.scaleY = 0;

			GoTweenConfig config = new GoTweenConfig()
				.floatProp("scaleX" , scaleX)
					.floatProp("scaleY" , scaleY)
					.onComplete(HandleGrowAnimDone);
			config.setEaseType(GoEaseType.ElasticOut);
			_bgAnimIn = Go.to(_bg , 0.45f , config);
		}
		
        SynchronizeNodes();
    }

    /// <summary>
    /// Finishes the grow animation by clearing the reference and destroying the tween.
    /// </summary>
    virtual protected void HandleGrowAnimDone(AbstractGoTween tween)
    {
		_bgAnimIn = null;
		tween.destroy();
    }

    /// <summary>
    /// Background, overlay and tweening sprites are outside this container, so they are moved to
    /// this tile's position in its parent's space, while the shadow source takes global
    /// coordinates. Every move must be followed by this call.
    /// </summary>
    virtual protected void SynchronizeNodes()
    {
		if(shadowSource != null)
		{
			Vector2 v = LocalToGlobal(Vector2.zero);
			shadowSource.x = v.x;
			shadowSource.y = v.y;
		}

		if(_overlay != null)
		{
            _overlay.SetPosition(GetPosition());
		}

		if(_bg != null)
		{
            _bg.SetPosition(GetPosition());
		}

		if(_bgAnimIn != null)
		{
            (_bgAnimIn.target as FSprite).SetPosition(GetPosition());
		}

		if(_bgAnimOut != null)
		{
            (_bgAnimOut.target as FSprite).SetPosition(GetPosition());
		}
    }

    public FSprite bg
    {
        get { return _bg; }
        // The setter shows the background immediately, without the grow animation.
        set { SetBg(value , false); }
    }

    /// <summary>
    /// Completion of the ejection tween: fades the trail stored in the sprite's data over 0.05 s,
    /// clears the data and removes the sprite.
    /// </summary>
    protected void HandleEjectBgAnimDone(AbstractGoTween tween)
    {
        FNode v = (tween as GoTween).target as FNode;
        if(v != null)
        {
            FSpriteTrail<SpriteCursor2D> trail = v.data as FSpriteTrail<SpriteCursor2D>;
            if(trail != null)
            {
                trail.FadeOut(0.05f);
            }
            v.data = null;
            v.RemoveFromContainer();
        }
    }

    /// <summary>
    /// Flings the background off screen. It travels 1.8 times the larger screen dimension along
    /// dir, jittered by up to ±0.05 per component, and turns 260 to 360 degrees with the sign of
    /// dir.x, over 0.6 s or 0.9 s. The trail is stored in the sprite's data for the completion
    /// handler, and _bg is cleared so later DiscardBg or SetBg calls leave the flying sprite alone.
    /// </summary>
    virtual public void ExpulseBg(Vector2 dir , bool highSpeed)
    {
        if(_bg != null)
        {
            _bg.MoveToFront();

            GoTweenConfig config = new GoTweenConfig();
            float dist = Mathf.Max(Futile.screen.width , Futile.screen.height) * 1.8f;
            dir.x += RXRandom.Range(-0.05f , 0.05f);
            dir.y += RXRandom.Range(-0.05f , 0.05f);
            config.floatProp("x" , _bg.x + dir.x * dist);
            config.floatProp("y" , _bg.y + dir.y * dist);
            config.floatProp("rotation" , RXRandom.Range(260f , 360f) * (dir.x > 0 ? 1 : -1) , true);

            config.onComplete(HandleEjectBgAnimDone);
            Go.to(_bg , highSpeed ? 0.6f : 0.9f , config);

            FSpriteTrail<SpriteCursor2D> trail = new FSpriteTrail<SpriteCursor2D>(_bg , new List<int>(){1 , 2 , 3 , 4} , true);

            trail.FadeIn(0.05f);
            _bg.data = trail;

            _bg = null;

            CharacterTile ct = this as CharacterTile;
            if(ct != null)
            {
                FxUtils.FadeOut(ct.character.status , 0.1f , false); 
            }
        }
    }

    public TileType type0
    {
        get { return _type0; }
    }

    public int type1
    {
        get { return _type1; }
    }

    public int r
    {
        get { return _r; }
    }

    public int c
    {
        get { return _c; }
    }

    public Rect hitRect
    {
        get { return _hitRect; }
    }

    public float xGoal
    {
        get { return _xGoal; }
    }

    public float yGoal
    {
        get { return _yGoal; }
    }

    /// <summary>
    /// Acts only when the cell changes or force is set. SmallMoveAddSpeed(0, 0) registers the tile
    /// for small moves but also clears the limit, so the limit must be assigned after that call or
    /// it would be wiped.
    /// </summary>
    public virtual void GoTo(int r , int c , bool force = false , int limitDir = -1)
    {
        if(r != _r || c != _c || force)
        {
            _alreadyFelt = true;

            _r = r;
            _c = c;

            Vector2 v = _grid.TileGoalCoords(_r , _c);
            _xGoal = v.x;
            _yGoal = v.y;

            movedInTurn = true;
            SmallMoveAddSpeed(0 , 0);
            _limitDir = limitDir;
            _limitReached = false;
            // -2 picks the stop direction from the dominant axis of the remaining travel: a goal
            // 30 units right and 10 up gives LEFT_RIGHT. A tie goes to the horizontal case.
            if(_limitDir == -2)
            {
                Vector2 dir = new Vector2(_xGoal - _x , _yGoal - _y);
                if(Mathf.Abs(dir.x) < Mathf.Abs(dir.y))
                {
                    if(dir.y > 0)
                    {
                        _limitDir = Grid.BOTTOM_TOP;
                    }
                    else
                    {
                        _limitDir = Grid.TOP_BOTTOM;
                    }
                }
                else
                {
                    if(dir.x > 0)
                    {
                        _limitDir = Grid.LEFT_RIGHT;
                    }
                    else
                    {
                        _limitDir = Grid.RIGHT_LEFT;
                    }
                }
            }
            if(_limitDir != -1)
            {
                // The stop line sits 7 units past the goal in the travel direction, so the tile
                // overshoots slightly, stops hard there, then springs back. LEFT_RIGHT with xGoal
                // 200 gives 207.
                float bounceValue = 7;
                if(_limitDir == Grid.LEFT_RIGHT)
                {
                    _limitVal = _xGoal + bounceValue;
                }
                else if(_limitDir == Grid.RIGHT_LEFT)
                {
                    _limitVal = _xGoal - bounceValue;
                }
                else if(_limitDir == Grid.TOP_BOTTOM)
                {
                    _limitVal = _yGoal - bounceValue;
                }
                else
                {
                    _limitVal = _yGoal + bounceValue;
                }
            }
        }
    }

    /// <summary>
    /// Places the tile at the grid's entry point for the cell and direction, then sets the goal so
    /// it travels in from there. Nodes are synced at once so nothing shows at the old place.
    /// </summary>
    virtual public void Fall(int r , int c , Vector2 dir , bool force = false , int limitDir = -1)
    {
        Vector2 v = _grid.TileFallingStartCoords(r , c , dir);
        x = v.x;
        y = v.y;
        GoTo(r , c , force , limitDir);
        
        SynchronizeNodes();
    }

    /// <summary>
    /// Marks the tile off grid: row and column -1, goal at the origin, and a sentinel hit rect that
    /// nothing hits. SmallMove restores a real hit rect when the tile next settles.
    /// </summary>
    public void SetOutOfGrid()
    {
        _hitRect = new Rect(-1000000 , -1000000 , 0 , 0);
        _xGoal = _yGoal = 0;

        _r = _c = -1;
    }

    /// <summary>
    /// furthestDist is two thirds of the grid width. The breath scale radius is 0.025 at the origin
    /// and falls linearly to 0 at furthestDist, going negative beyond. Goals within √10 ≈ 3.2 units
    /// of the origin get no breath direction, so a near-zero vector is never normalized.
    /// </summary>
    virtual protected void UpdateAfterChangeInGrid()
    {
        Vector2 v = new Vector2(_xGoal , _yGoal);
        
        float furthestDist = _grid.width * 0.66f;

        _centerToTileDist = v.magnitude;
        _breathScaleRadius = 0.025f * (furthestDist - _centerToTileDist) / furthestDist;
        if(v.sqrMagnitude < 10)
        {
            _breathDir = Vector2.zero;
        }
        else
        {
            v.Normalize();
            _breathDir = v;
        }
    }

    public void BumpScale(float bump)
    {
        _bumpScale = bump;
    }

    /// <summary>
    /// Moves and scales only the inner container, so the tile's own position, which SmallMove
    /// controls, is untouched.
    /// </summary>
    virtual public void Breath(float ratio)
    {
        _container0.x = _breathDir.x * ratio;
        _container0.y = _breathDir.y * ratio;
        _container0.scale = 1 + ratio * _breathScaleRadius + _bumpScale;
        _bumpScale *= 0.9f;
    }

    public void ResetSpeed()
    {
        _xSpeed = _ySpeed = 0;
    }

    /// <summary>
    /// Adds an impulse, restarts the settle countdown and registers the tile with the grid's
    /// small-move list; by default it also clears any overshoot limit.
    /// </summary>
    virtual public void SmallMoveAddSpeed(float addX , float addY , bool resetLimit = true)
    {
        _xSpeed += addX;
        _ySpeed += addY;

        _smallStableCountdown = 10;

        if(resetLimit)
        {
            _limitReached = false;
            _limitDir = -1;
        }

        _grid.AddInSmallMoves(this);
    }

    virtual public void SmallMoveAddPos(float addX , float addY)
    {
        x += addX;
        y += addY;

        _smallStableCountdown = 10;

        _grid.AddInSmallMoves(this);
    }

    /// <summary>
    /// Spring tuning for SmallMove: the pull per call is SPEED·√distance, after which speed is
    /// multiplied by SPEED_DECREASE.
    /// </summary>
    static public float SPEED = 40;
    static public float SPEED_DECREASE = 0.8f;

    public void SlowMotion()
    {
        _motionRatio = 0.05f;
    }

    public void NormalMotion()
    {
        _motionRatio = 1;
    }

    public void UnlimitMove()
    {
        _limitDir = -1;
        _limitReached = false;
    }
    
    /// <summary>
    /// Volume is the squared speed from the tile's speed fields divided by HIT_SOUND_MAX_SPEED and
    /// capped at 1. A speed of 1000 gives 1,000,000 / 2,500,000 = 0.4.
    /// </summary>
    public void TileHitSound(float xSpeed , float ySpeed)
    {
        float speed = _xSpeed * _xSpeed + _ySpeed * _ySpeed;
        if(speed > HIT_SOUND_MAX_SPEED)
        {
            speed = HIT_SOUND_MAX_SPEED;
        }

        FSoundManager.PlaySound("tilehit1" , speed / HIT_SOUND_MAX_SPEED);
    }

	// Return false if still moving return true if at goal;
	public bool SmallMove()
	{
        // Distance is measured before this call's movement. Each component gains 40·√dist toward
        // the goal (400 at 100 units), is damped by 0.8, and moves the tile by
        // speed·deltaTime·_motionRatio.
        Vector2 v = new Vector2(_xGoal - _x , _yGoal - _y);
        float dist = v.magnitude;

		float speedInc = SPEED * Mathf.Sqrt(dist);

		v.Normalize();
		_xSpeed += speedInc * v.x;
		_xSpeed *= SPEED_DECREASE;
		x += _xSpeed * Time.deltaTime * _motionRatio;

		_ySpeed += speedInc * v.y;
		_ySpeed *= SPEED_DECREASE;
		y += _ySpeed * Time.deltaTime * _motionRatio;

        // Multiplying both sides by the direction's sign lets one comparison cover both
        // directions; for y = -1 it reads y < _limitVal. On crossing, the tile is clamped to the
        // line and the hit sound plays before speed is zeroed and the grid is told. Later calls
        // damp speed by a further 10% while the spring pulls the tile back to the goal.
        if(_limitDir != -1)
        {
            if(_limitReached)
            {
                _xSpeed *= 0.9f;
                _ySpeed *= 0.9f;
            }
            else
            {
                Vector2 limitDir = Grid.DIRECTIONS[_limitDir];
                if(limitDir.x == 0)
                {
                    if(limitDir.y * _y > limitDir.y * _limitVal)
                    {
                        TileHitSound(_xSpeed , _ySpeed);
                        y = _limitVal;
                        ResetSpeed();
                        _limitReached = true;
                        _grid.LimitReached(this , _limitDir);
                    }
                }
                else
                {
                    if(limitDir.x * _x > limitDir.x * _limitVal)
                    {
                        TileHitSound(_xSpeed , _ySpeed);
                        x = _limitVal;
                        ResetSpeed();
                        _limitReached = true;
                        _grid.LimitReached(this , _limitDir);
                    }
                }
            }
        }

        // Settling needs ten consecutive calls under 1 unit from the goal, and any larger distance
        // restarts the count. The tile then snaps to the goal, rebuilds its hit rect if it was off
        // grid, and returns true.
        if(dist < 1)
		{
			_smallStableCountdown--;
		}
		else
		{
			_smallStableCountdown = 10;
		}
		
		if(_smallStableCountdown <= 0)
		{
			if(_hitRect.x == -1000000)
			{
				SetHitRect();
			}
			
			x = _xGoal;
			y = _yGoal;
			
            SynchronizeNodes();
			return true;
		}
		
		SynchronizeNodes();
		return false;
	}

    /// <summary>
    /// Clears per-turn swipe state. mergedInTurn is cleared only with init, as at StartOfTurn, so
    /// it survives resets within a turn.
    /// </summary>
    virtual public void ResetLineSwiping(bool init = false)
    {
        tileToFightWith = null;
        attackerInTurn = false;
        foughtInTurn = false;
        movedInTurn = false;
        swipeDone = false;
        tileToMergeWith = null;
        soundToPlayBeforeReachingGoal = null;
        merging = false;

        if(init)
        {
            mergedInTurn = false;
        }
    }

    virtual public void StartOfTurn()
    {
        ResetLineSwiping(true);
    }

    virtual public void EndOfTurn()
    {

    }

    /// <summary>
    /// True within half a tile of the goal on both axes; the sound check below uses a full tile.
    /// </summary>
    public bool IsNotFarFromGoal()
    {
        return Mathf.Abs(_yGoal - _y) < _grid.tileHalfSize && Mathf.Abs(_xGoal - _x) < _grid.tileHalfSize;
    }

    public bool IsCloseEnoughFromGoalForPlayingSound()
    {
        return Mathf.Abs(_yGoal - _y) < _grid.tileSize && Mathf.Abs(_xGoal - _x) < _grid.tileSize * 1.00f;
    }

    /// <summary>
    /// In threes swipe mode, a tile that already merged this turn cannot merge again. A null
    /// target, meaning an empty cell, always accepts; otherwise both type values must match.
    /// </summary>
    virtual public bool CanMergeOnTile(GridTile tile , bool justEntered = false)
    {
        if(mergedInTurn && Config.SWIPE_MODE_THREES)
        {
            return false;
        }

        if(tile == null)
        {
            return true;
        }
        
        if(type0 == tile.type0 && type1 == tile.type1)
        {
            return true;
        }
        
        return false;
    }

    virtual public string MergeSound(GridTile tile)
    {
        return "merge2";
    }

    virtual public void Merge(GridTile tile)
    {
        mergedInTurn = true;
    }

	virtual public void MergeActionOnCharacter(CharacterTile tile)
	{
		
	}

	virtual public bool CanFightWithTile(GridTile tile)
	{
		return false;
	}

    /// <summary>
    /// Square of tile size centered on the goal, not on the current position.
    /// </summary>
    protected void SetHitRect()
    {
        _hitRect = new Rect(_xGoal - _grid.tileSize * 0.5f , _yGoal - _grid.tileSize * 0.5f , _grid.tileSize , _grid.tileSize);
    }

    public void MoveNotAnimated()
    {
        x = _xGoal;
        y = _yGoal;
        SetHitRect();
    }

    public override string ToString()
    {
        return base.ToString() + " : r=" + _r + " c=" + _c;
    }

    /// <summary>
    /// Runs SerializeSuite into a memory buffer and returns its bytes.
    /// </summary>
    public byte[] Serialize()
    {
        byte[] data;

        using (MemoryStream m = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(m))
            {
                SerializeSuite(writer);     
                data = m.ToArray();
            }
        }

        return data;
    }
    
    /// <summary>
    /// Format: int version (0), int type0, int type1. Overrides can append fields after these.
    /// </summary>
    virtual public void SerializeSuite(BinaryWriter bw)
    {
        bw.Write(0); // version number;
        bw.Write((int)_type0);
        bw.Write(_type1);
    }

    /// <summary>
    /// GetGridTileDeserializeSuite has already read the version and type0, so reading starts at
    /// type1. InitType runs before the optional view build.
    /// </summary>
    virtual public void DeserializeSuite(BinaryReader br , int version , bool initView = true)
    {
        _type1 = br.ReadInt32();

        InitType(_type1);

        if(initView)
        {
            CreateViewHierarchy();
        }
    }

    static public GridTile GetGridTile(Grid grid , int r , int c , byte[] data, bool init = true)
    {
        GridTile retVal = null;

        using (MemoryStream m = new MemoryStream(data))
        {
            using (BinaryReader br = new BinaryReader(m))
            {
                retVal = GetGridTileDeserializeSuite(grid , r , c , br, init);
            }
        }

        return retVal;
    }

    /// <summary>
    /// Reads the version and type0, builds the matching subclass and lets it read the rest of the
    /// stream. An unknown type0 logs a warning and returns null without reading further.
    /// </summary>
    static public GridTile GetGridTileDeserializeSuite(Grid grid , int r , int c , BinaryReader br , bool init = true)
    {
        int version = br.ReadInt32();
        TileType type0 = (TileType)br.ReadInt32();

        GridTile retVal = GetGridTileFromType(grid , r , c , type0);
        if(retVal != null)
        {
            retVal.DeserializeSuite(br , version , init);
        }
        else
        {
            Debug.LogWarning("GetGridTileFromType Unkown tile type " + type0);
        }

        return retVal;
    }

    /// <summary>
    /// Maps the six tile kinds to their subclasses; any other value returns null.
    /// </summary>
    static public GridTile GetGridTileFromType(Grid grid , int r , int c , TileType type0)
    {
        GridTile retVal = null;

        if(type0 == TileType.Attack)
        {
            retVal = new AttackTile(grid , r , c);
        }
        else if(type0 == TileType.Gold)
        {
            retVal = new GoldTile(grid , r , c);
        }
		else if(type0 == TileType.Health)
		{
			retVal = new HealthTile(grid , r , c);
		}
		else if(type0 == TileType.Defense)
		{
			retVal = new DefenseTile(grid , r , c);
		}
        else if(type0 == TileType.Character)
        {
            retVal = new CharacterTile(grid , r , c);
        }
		else if(type0 == TileType.Stone)
		{
			retVal = new StoneTile(grid , r , c);
		}

        return retVal;
    }
}
