/*
 * Draws a layered backdrop whose sky, stars, clouds, scrolling scenery planes and ground all
 * follow one day-progress value, plus a weather state and a dungeon mode that hides the outdoor
 * layers behind a wall. Setting dayProgress passes the value to the sky, stars and clouds,
 * recolors the storm clouds from the sky's top color, moves a sun or moon along an arc, and tints
 * the planes and ground from a color path. Setting weather switches between the regular clouds and
 * two storm clouds that slide in from the screen edges, and sets the sun ray length. Resize
 * recomputes all layout sizes; the constructor calls it once. Scroll queues a ground offset, and a
 * per-frame handler, subscribed only while it catches up, eases the ground and planes toward it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/** Background that supports day/night cycle, clouds and weather. */
public class DynamicBackground : FContainer
{
    /// <summary>Width.</summary>
    private float _w;

    /// <summary>Height.</summary>
    private float _h;

    /// <summary>Progress limit where we consider to display night stars rather than sky.</summary>
    public static float DAY_NIGHT_FRONTIER = 0.6f;

    /// <summary>Limit on daytime cycle rotation where we consider to reset the sun decorations.</summary>
    public static float SUN_PROGRESS_LIMIT = 0.45f;

    /// <summary>Limit on nighttime cycle rotation where we consider to reset the moon decorations.</summary>
    public static float MOON_PROGRESS_LIMIT = 0.55f;

    /// <summary>
    /// X scroll ratio to score.
    /// </summary>
    public static float SCROLL_SCORE_RATIO = 5f;

    /// <summary>The sky.</summary>
    protected DynamicSky _sky;

    /// <summary>Stars.</summary>
    protected DynamicStars _stars;

    /// <summary>Bad cloud left sprite.</summary>
    protected FSprite _badCloudLeft;

    /// <summary>Bad cloud right sprite.</summary>
    protected FSprite _badCloudRight;

    /// <summary>Bad cloud left animation.</summary>
    protected GoTween _badCloudLeftAnim;

    /// <summary>Bad cloud right animation.</summary>
    protected GoTween _badCloudRightAnim;

    /// <summary>Bad cloud left sprite size.</summary>
    protected Vector2 _badCloudLeftSize;

    /// <summary>Bad cloud right sprite size.</summary>
    protected Vector2 _badCloudRightSize;

    /// <summary>Bad clouds oscilling animation.</summary>
    protected GoTweenChain _badCloudLeftOscilAnim;

    /// <summary>Bad clouds oscilling animation.</summary>
    protected GoTweenChain _badCloudRightOscilAnim;

    /// <summary>Dungeon wall.</summary>
    protected FSprite _dungeonWall;

    /// <summary>Ground sprite in world.</summary>
    protected FRepeatSprite _ground;

    /// <summary>Clouds.</summary>
    protected Clouds _clouds;

    /// <summary>Dungeon mode.</summary>
    protected bool _modeDungeon;

    /// <summary>Weather enum.</summary>
    protected WeatherType _weather;

    /// <summary>Used to display sun/moon over the sky but under clouds.</summary>
    protected FContainer _overSky;

    /// <summary>Used to display sun/moon over the clouds.</summary>
    protected FContainer _overClouds;

    /// <summary>Sun sprite with aura.</summary>
    protected FSpriteWithAura _spriteSun;

    /// <summary>Moon sprite with aura.</summary>
    protected FSpriteWithAura _spriteMoon;

    /// <summary>Blurried sun/moon blurry sprite by above sun/moon.</summary>
    protected FSprite _spriteSunMoonOver;

    /// <summary>Root.</summary>
    protected Page _root;

    /** List of bg planes. */
    protected List<FEndlessScroll> _endlessScrollBgs;

    /** Color paths for background items. */
    protected ColorPath _planColorPath = new ColorPath(
        new Color(1f * 0.9019608f, 1f * 0.9019608f, 1f * 0.8235294f),
        new Color(1f, 1f, 1f),
        new Color(1f, 245.0f / 255.0f, 1f), 
        new Color(0.19607843f, 0.27450982f, 0.47058824f),
        new Color(0.19607843f, 0.27450982f, 0.47058824f));

    /// <summary>Day progress.</summary>
    protected float _dayProgress = 0f;
    /// <summary>
    /// When true, dayProgress changes glide the sun or moon to its new spot over 0.2 s; when false
    /// they snap there.
    /// </summary>
    public bool dayProgressAnimated = true;

    /// <summary>Update loop activity flag.</summary>
    protected bool _updating;

    /// <summary>Current X scroll of the ground.</summary>
    protected float _groundScrollX;

    /// <summary>Ground X scroll goal.</summary>
    protected float _groundScrollXGoal;

    /// <summary>
    /// Constructor.
    /// </summary>
    public DynamicBackground(float w, float h, Page page, bool showDecor = true)
    {
        // Child order sets draw order, back to front: sky, stars, the under-cloud sun/moon layer,
        // regular clouds, the two storm clouds, the over-cloud blur layer, then the four planes
        // and the ground. The wall, when added, goes last and so covers everything.
        _root = page;
        _sky = new DynamicSky("Atlases/bg0_White");
        AddChild(_sky);
        _stars = new DynamicStars();
        AddChild(_stars);
        _badCloudLeft = new FSprite("nuages/nuage5");
        _badCloudRight = new FSprite("nuages/nuage6");
        // The storm clouds stay hidden until BadCloudsIn shows them.
        _badCloudLeft.isVisible = _badCloudRight.isVisible = false;

        _overSky = new FContainer();
        AddChild(_overSky);
        _clouds = new Clouds(4);
        AddChild(_clouds);

        AddChild(_badCloudRight);
        AddChild(_badCloudLeft);
        _overClouds = new FContainer();
        AddChild(_overClouds);

        // Each plane is kept in the list even when showDecor is false, so Resize, tinting and
        // scrolling still update it though it is not drawn. Resize adjusts planes by index, so
        // this order matters.
        _endlessScrollBgs = new List<FEndlessScroll>();
        FEndlessScroll bg2;

        bg2 = new FEndlessScroll(0.15f, w, new List<string>() { "plan3_1", "plan3_2" }, -20f, 200f, 0.8f, 1.0f);
        if(showDecor)   AddChild(bg2);
        _endlessScrollBgs.Add(bg2);

        bg2 = new FEndlessScroll(0.3f, w, new List<string>() { "plan2_1", "plan2_2" }, -20f, 100f, 0.8f, 1.0f);
        if(showDecor)   AddChild(bg2);
        _endlessScrollBgs.Add(bg2);

        bg2 = new FEndlessScroll(0.5f, w, new List<string>() { "donjon1", "donjon2", "donjon3" }, 200f, 5000f, 0.5f, 0.9f);
        if(showDecor)   AddChild(bg2);
        _endlessScrollBgs.Add(bg2);

        bg2 = new FEndlessScroll(0.85f, w, new List<string>() { "arbres1", "arbres2", "arbres3" }, -20f, 80f, 0.8f, 1.0f);
        if(showDecor)   AddChild(bg2);
        _endlessScrollBgs.Add(bg2);

        // The ground is likewise built but attached only when showDecor is true; the layout code
        // reads its y and height either way.
        _ground = new FRepeatSprite("Images/sol", 512, 49);
        if(showDecor)   AddChild(_ground);

        // Resize builds the wall, but the wall is attached only when dungeon mode turns on.
        _dungeonWall = null;

        Resize(w, h);
    }

    /// <summary>
    /// Resize.
    /// </summary>
    public void Resize(float w, float h)
    {
        _w = w;
        _h = h;
        // Each resize replaces the wall with a new sprite. If the old one was attached, it is
        // detached here and the new one is attached below, which keeps the wall on screen in
        // dungeon mode.
        var hasChild = false;
        if (_dungeonWall != null && _dungeonWall.container != null)
        {
            hasChild = true;
            _dungeonWall.RemoveFromContainer();
        }
        var wallTextureWidth = 512f;
        var wallTextureHeight = 384f; 
        var wallRatio = wallTextureWidth/wallTextureHeight;
        // Crops the 512×384 wall texture to the screen's aspect. For 800×800, 1.333 > 1, so the
        // rect is 0.75 wide and 1 tall with scale 800/384 ≈ 2.08, filling the height. For
        // 1600×600, 1.333 < 2.667, so the rect is 1 wide and 0.5 tall with scale 1600/512 = 3.125,
        // filling the width.
        if (wallRatio > w / h)
        {
            _dungeonWall = new FSubSprite("Images/mur", new Rect(0f, 0f, w/h/wallRatio, 1f));
            _dungeonWall.scale = h / wallTextureHeight;
        }
        else
        {
            _dungeonWall = new FSubSprite("Images/mur", new Rect(0f, 0f, 1f, wallRatio*h/w));
            _dungeonWall.scale = w / wallTextureWidth;
        }
        if (hasChild)
        {
            AddChild(_dungeonWall);
        }

        // Each plane is stretched to the new width and set on the screen's bottom edge.
        foreach (FEndlessScroll bg2 in _endlessScrollBgs)
        {
            bg2.Resize(w);
            bg2.y = -h / 2f;
        }

        // Per-plane offsets from the bottom edge, indexed by constructor order: the two farthest
        // planes sit 30 lower and the tree plane 20 higher.
        _endlessScrollBgs[0].y -= 30f;
        _endlessScrollBgs[1].y -= 30f;
        _endlessScrollBgs[3].y += 20f;

        _ground.x = 0f;
        _ground.width = w;
        // Places the ground so its bottom edge rests on the screen's bottom edge, -h/2.
        _ground.y = -h / 2f + _ground.height / 2f;

        // Stretches the sky texture to cover exactly w×h.
        _sky.scaleX = _w / _sky.textureRect.width;
        _sky.scaleY = _h / _sky.textureRect.height;
        _stars.Resize(_w, _h);

        _clouds.Resize(_w, _h);

        // Storm clouds take half the screen height but are never scaled up. With a 400-high
        // texture, h = 600 gives 0.75, while h = 1000 would give 1.25 and is capped at 1. Both
        // clouds use the left texture's height for the scale.
        var badCloudScale = _h * 0.5f / _badCloudLeft.textureRect.height;
        if (badCloudScale > 1)
        {
            badCloudScale = 1f;
        }
        _badCloudLeft.scale = _badCloudRight.scale = badCloudScale;

        _badCloudLeftSize.x = _badCloudLeft.textureRect.width * badCloudScale;
        _badCloudRightSize.x = _badCloudRight.textureRect.width * badCloudScale;

        _badCloudLeftSize.y = _badCloudLeft.textureRect.height * badCloudScale;
        _badCloudRightSize.y = _badCloudRight.textureRect.height * badCloudScale;

        // Sets each storm cloud's top edge on the top of the screen, using the left cloud's height
        // for both.
        _badCloudLeft.y = _badCloudRight.y = (_h - _badCloudLeftSize.y) * 0.5f;

        // The bob animation tweens to an absolute y, so it is rebuilt on every resize from the new
        // resting y. The old chain is destroyed first so that two chains do not drive the same y.
        if (_badCloudLeftOscilAnim != null)
        {
            _badCloudLeftOscilAnim.destroy();
        }

        // Infinite ping-pong: each cloud bobs 10 units down and back with its own random period
        // between 0.8 and 1.5 s, which keeps the two out of step.
        _badCloudLeftOscilAnim = new GoTweenChain(new GoTweenCollectionConfig().setIterations(-1, GoLoopType.PingPong));
        _badCloudLeftOscilAnim.autoRemoveOnComplete = true;
        var tween = new GoTweenConfig().floatProp("y", _badCloudLeft.y-10f);
        tween.setEaseType(GoEaseType.SineInOut);
        _badCloudLeftOscilAnim.append(new GoTween(_badCloudLeft, RXRandom.Range(0.8f, 1.5f), tween));
        _badCloudLeftOscilAnim.play();

        if (_badCloudRightOscilAnim != null)
        {
            _badCloudRightOscilAnim.destroy();
        }

        _badCloudRightOscilAnim = new GoTweenChain(new GoTweenCollectionConfig().setIterations(-1, GoLoopType.PingPong));
        _badCloudRightOscilAnim.autoRemoveOnComplete = true;
        var tween2 = new GoTweenConfig().floatProp("y", _badCloudRight.y-10f);
        tween2.setEaseType(GoEaseType.SineInOut);
        _badCloudRightOscilAnim.append(new GoTween(_badCloudRight, RXRandom.Range(0.8f, 1.5f), tween2));
        _badCloudRightOscilAnim.play();

        // Repositions the sun or moon for the new screen size and, through init, sets the ray
        // lengths without animation.
        UpdateSunMoonCycle(false, true);
    }

    /// <summary>
    /// Cleanup.
    /// </summary>
    public override void HandleRemovedFromStage()
    {
        // The bob chains loop forever, so they are destroyed when the background leaves the stage.
        if (_badCloudLeftOscilAnim != null)
        {
            _badCloudLeftOscilAnim.destroy();
        }
        if (_badCloudRightOscilAnim != null)
        {
            _badCloudRightOscilAnim.destroy();
        }

        base.HandleRemovedFromStage();
    }

    /// <summary>
    /// Gets or sets day progression.
    /// </summary>
    public virtual float dayProgress
    {
        get
        {
            return _dayProgress;
        }
        set
        {
            // Unchanged values are ignored. Order matters: the sky receives the new progress
            // before UpdateBadCloudsColor reads its top color.
            if (value != _dayProgress)
            {
                _dayProgress = value;
                _sky.dayProgress = value;
                _stars.dayProgress = value;
                _clouds.dayProgress = value;
                UpdateBadCloudsColor();
                UpdateSunMoonCycle(dayProgressAnimated, false);
                UpdatePlansColors();
            }
        }
    }

    /// <summary>
    /// Update plans colors.
    /// </summary>
    protected void UpdatePlansColors()
    {
        // One color along the path for the current progress is applied to the ground and to every
        // plane, drawn or not.
        _planColorPath.SetProgress(_dayProgress);
        _ground.color = _planColorPath.color;
        foreach (FEndlessScroll bg2 in _endlessScrollBgs)
        {
            bg2.tint = _planColorPath.color;
        }
    }

    /// <summary>
    /// Update sun rays length.
    /// </summary>
    protected void UpdateSunRaysLength()
    {
        UpdateSunRaysLength(0.7f, 0.2f);
    }

    /// <summary>
    /// Update sun rays length.
    /// </summary>
    protected void UpdateSunRaysLength(float duration, float durationVariation)
    {
        // Ray length depends on weather: Good covers the larger screen dimension, Medium uses 60
        // and any other value uses 20. Each bouquet's second length is half of the first.
        if (_spriteSun != null)
        {
            float len;
            if (_weather == WeatherType.Good)
            {
                // Covers all the screen.
                len = Mathf.Max(Futile.screen.width, Futile.screen.height);
            }
            else if (_weather == WeatherType.Medium)
            {
                len = 60f;
            }
            else
            {
                len = 20f;
            }
            _spriteSun.bouquet0.SetLength(len, len*0.5f, duration, durationVariation);
            _spriteSun.bouquet1.SetLength(len, len*0.5f, duration, durationVariation);
        }

        // The blur over the sun or moon is dimmer in bad weather, the same rule used when the blur
        // sprite is created.
        if (_spriteSunMoonOver != null)
        {
            if (_weather == WeatherType.Bad)
            {
                _spriteSunMoonOver.alpha = 0.2f;
            }
            else
            {
                _spriteSunMoonOver.alpha = 0.35f;
            }
        }
    }

    /// <summary>
    /// Update sun/moon cycle sprite.
    /// </summary>
    protected virtual void UpdateSunMoonCycle(bool animated, bool init)
    {
        // Nothing moves in dungeon mode; leaving dungeon mode calls this again with init so the
        // body catches up.
        if (_modeDungeon)
        {
            return;
        }

        FSpriteWithAura sunMoon = null;
        // Stays -1 for progress from SUN_PROGRESS_LIMIT up to MOON_PROGRESS_LIMIT (0.45 to 0.55
        // with the defaults), so neither body is positioned there and both over layers are hidden.
        var dayProgressOverProgressLimit = -1f;
        if (_dayProgress < SUN_PROGRESS_LIMIT)
        {
            _overSky.isVisible = true;
            _overClouds.isVisible = true;

            // We are drawing the sun.

            // Create sun sprite on demand.
            if (_spriteSun == null)
            {
                var bouquet0 = new FSunRaysBouquet(7, 10f, 12f, 4f, 0f, 0f, new Color(1f, 1f, 0.5f, 0.25f), new Color(0.2f, 0.2f, 0.2f, 0.1f));
                var bouquet1 = new FSunRaysBouquet(5, 10f, 12f, 4f, 0f, 0f, new Color(1f, 1f, 0.5f, 0.25f), new Color(0.2f, 0.2f, 0.2f, 0.1f));
                
                _spriteSun = new FSpriteWithAura("soleil", "soleil_aura", true, bouquet0, bouquet1);
                _overSky.AddChild(_spriteSun);
               
                // A body that has just been created has no earlier position to glide from, so it
                // is placed directly.
                animated = false;
            }

            // Removed moon.
            if (_spriteMoon != null)
            {
                _spriteMoon.RemoveFromContainer();
                _spriteMoon = null;
            }
            sunMoon = _spriteSun;

            // Reduces to progress / SUN_PROGRESS_LIMIT: 0 at progress 0, 0.5 at 0.225, and
            // approaching 1 near 0.45. This ratio drives both the arc position and the tint.
            dayProgressOverProgressLimit = 1f - (SUN_PROGRESS_LIMIT-_dayProgress) / SUN_PROGRESS_LIMIT;
            float colorFactor;
            // Triangle shape: colorFactor is 0 at both ends of the sun's arc and 1 at its middle,
            // so a ratio of 0.25 gives 0.5. It blends the sun and aura between an orange color and
            // white, and it scales the ray alpha so the rays fade out toward both ends.
            if (dayProgressOverProgressLimit < 0.5f)
            {
                colorFactor = dayProgressOverProgressLimit * 2f;
            }
            else
            {
                colorFactor = (1f - dayProgressOverProgressLimit) * 2f;
            }
            var bg = _spriteSun.auraSprite;
            var color = ColorUtils.InterpolateRGBAColor(new Color(1f, 0.7f, 0.3f), Color.white, colorFactor);
            _spriteSun.sprite.color = color;
            bg.color = color;

            // On init the ray lengths are set without a tween before the colors are applied.
            if (init)
            {
                UpdateSunRaysLength(0f, 0f);
            }
            float raysDuration = 0.7f;
            float raysDurationVariation = 0.2f;
            // When not animated, SetColor receives a duration of -1 with no variation, instead of
            // the 0.7 s ± 0.2 s used for animated changes.
            if (!animated)
            {
                raysDuration = -1f;
                raysDurationVariation = 0f;
            }
            _spriteSun.bouquet0.SetColor(new Color(1f, 1f, 0.5f, 0.25f * colorFactor), new Color(0.2f, 0.2f, 0.2f, 0f), raysDuration, raysDurationVariation);
            _spriteSun.bouquet1.SetColor(new Color(1f, 1f, 0.5f, 0.25f * colorFactor), new Color(0.2f, 0.2f, 0.2f, 0f), raysDuration, raysDurationVariation);
        }
        else if (_dayProgress >= MOON_PROGRESS_LIMIT)
        {
            _overSky.isVisible = true;
            _overClouds.isVisible = true;
            // moonType is fixed to FirstQuarter here, so the half-moon elements are used and
            // turned 180 degrees.
            var moonType = MoonType.FirstQuarter;
            // We are drawing a moon.
            // Create moon sprite on demand.
            if (_spriteMoon == null)
            {
                animated = false;
                if (moonType == MoonType.Full)
                {
                    _spriteMoon = new FSpriteWithAura("pleinne_lune", "pleinne_lune_aura", false, null, null);
                }
                else
                {
                    _spriteMoon = new FSpriteWithAura("demi_lune", "demi_lune_aura", false, null, null);
                }
                if (moonType == MoonType.FirstQuarter)
                {
                    _spriteMoon.rotation = 180f;
                }
                _overSky.AddChild(_spriteMoon);
            }
            else if (! animated)
            {
                // An existing moon that is not animated has its elements and rotation reapplied
                // from moonType.
                if (moonType == MoonType.Full)
                {
                    _spriteMoon.setElements("pleinne_lune", "pleinne_lune_aura");
                }
                else
                {
                    _spriteMoon.setElements("demi_lune", "demi_lune_aura");
                }
                if (moonType == MoonType.FirstQuarter)
                {
                    _spriteMoon.rotation = 180f;
                }
                else
                {
                    _spriteMoon.rotation = 0f;
                }
            }

            // Removed sun.
            if (_spriteSun != null)
            {
                _spriteSun.RemoveFromContainer();
                _spriteSun = null;
            }
            sunMoon = _spriteMoon;

            // Maps progress from 0.55..1 onto 0..1 with the defaults: 0.55 gives 0, 0.775 gives
            // 0.5 and 1 gives 1.
            dayProgressOverProgressLimit = (_dayProgress - MOON_PROGRESS_LIMIT) / (1f - MOON_PROGRESS_LIMIT);
        }
        else
        {
            _overSky.isVisible = false;
            _overClouds.isVisible = false;
        }

        // One blur sprite in the over-cloud layer serves both bodies. It is created once from the
        // current body's element name plus "_blur", and afterwards it switches element to follow
        // whichever body is shown.
        if (dayProgressOverProgressLimit >= 0f)
        {
            if (_spriteSunMoonOver == null)
            {
                _spriteSunMoonOver = new FSprite(sunMoon.sprite.element.name + "_blur");
                if (_weather == WeatherType.Bad)
                {
                    _spriteSunMoonOver.alpha = 0.2f;
                }
                else
                {
                    _spriteSunMoonOver.alpha = 0.35f;
                }
                _overClouds.AddChild(_spriteSunMoonOver);
            }
            else
            {
                _spriteSunMoonOver.element = Futile.atlasManager.GetElementWithName(sunMoon.sprite.element.name + "_blur");
            }

            // The body travels half an ellipse from left to right as the ratio goes from 0 to 1.
            // Example: a 1024×768 screen, a 128×128 sprite and a ground top at -335 give center y
            // -399, base y -409, radiusX 448 and radiusY 384 - 64 + 409 = 729. Ratio 0 gives
            // (-448, -409), below the ground line; 0.5 gives (0, 320), with the sprite touching
            // the top of the screen; 1 gives (448, -409).
            var progress = Mathf.PI * dayProgressOverProgressLimit;
            var ground = _ground.y + _ground.height * 0.5f;
            var sunCircleCenterY = ground - sunMoon.sprite.textureRect.height * 0.5f;
            var base0 = new Vector2(0f, sunCircleCenterY - 10f);
            var radiusX = Futile.screen.halfWidth - sunMoon.sprite.textureRect.width * 0.5f - base0.x;
            var radiusY = Futile.screen.halfHeight - sunMoon.sprite.textureRect.height * 0.5f - base0.y;
            var pos = new Vector2(base0.x - Mathf.Cos(progress) * radiusX, base0.y + Mathf.Sin(progress) * radiusY);

            // The blur copies the body's rotation, so it matches the half moon turned upside down.
            _spriteSunMoonOver.rotation = sunMoon.rotation;

            // When animated, the blur first jumps to the body's current spot, and then both tween
            // with the same config for 0.2 s so they arrive together.
            if (animated)
            {
                _spriteSunMoonOver.SetPosition(sunMoon.GetPosition());
                var varTween = new GoTweenConfig().floatProp("x", pos.x).floatProp("y", pos.y);
                Go.to(sunMoon, 0.2f, varTween);
                Go.to(_spriteSunMoonOver, 0.2f, varTween);
            }
            else
            {
                sunMoon.SetPosition(pos);
                _spriteSunMoonOver.SetPosition(pos);
            }

        }
    }

    /// <summary>
    /// Update bad clouds color.
    /// </summary>
    protected virtual void UpdateBadCloudsColor()
    {
        // Storm clouds become an opaque grey taken from the red channel of the sky's top color,
        // floored at 0.3: a top color of (0.1, 0.2, 0.5) gives (0.3, 0.3, 0.3, 1).
        var color = _sky.topColor;
        color.a = 1f;
        if (color.r < 0.3f)
        {
            color.r = 0.3f;
        }
        color.g = color.b = color.r;
        _badCloudRight.color = _badCloudLeft.color = color;
    }

    /// <summary>
    /// Update clouds.
    /// </summary>
    protected virtual void UpdateClouds()
    {
        // Dungeon mode keeps all clouds out; leaving it calls this again.
        if (_modeDungeon)
        {
            return;
        }
        // Bad weather shows only the storm clouds, Medium shows only the regular clouds, and any
        // other value shows neither.
        if (_weather == WeatherType.Bad)
        {
            _clouds.Out();
            BadCloudsIn();
        }
        else if (_weather == WeatherType.Medium)
        {
            _clouds.In();
            BadCloudsOut();
        }
        else
        {
            _clouds.Out();
            BadCloudsOut();
        }
    }

    /// <summary>
    /// Returns true when either storm-cloud tween reference is set, whether or not that tween is
    /// still running. Only HandleBadCloudOut clears the references, so after a finished slide-in
    /// this still returns true.
    /// </summary>
    protected bool CancelBadCloudsAnims()
    {
        var res = false;
        if (_badCloudLeftAnim != null)
        {
            _badCloudLeftAnim.destroy();
            res = true;
        }
        if (_badCloudRightAnim != null)
        {
            _badCloudRightAnim.destroy();
            res = true;
        }
        return res;
    }

    /// <summary>
    /// Bad clouds in animation.
    /// </summary>
    public void BadCloudsIn()
    {
        var canceled = CancelBadCloudsAnims();
        _badCloudLeft.isVisible = _badCloudRight.isVisible = true;
        // On a fresh entry the clouds start just off screen and wait 1 s; after a cancel they
        // continue from wherever they are, with no delay.
        if (! canceled)
        {
            // With w = 1000 and a 400-wide cloud, the left cloud starts at -700 (its right edge at
            // -500, the screen edge) and slides to -300 (its left edge at -500). The right cloud
            // mirrors this.
            _badCloudLeft.x = (-_w - _badCloudLeftSize.x) * 0.5f;
            _badCloudRight.x = (_w + _badCloudRightSize.x) * 0.5f;
        }
        var tween = new GoTweenConfig().floatProp("x", (-_w+_badCloudLeftSize.x) * 0.5f);
        tween.setEaseType(GoEaseType.ExpoOut);
        if (! canceled)
        {
            tween.setDelay(1f);
        }
        _badCloudLeftAnim = Go.to(_badCloudLeft, 1.2f, tween);
        var tween2 = new GoTweenConfig().floatProp("x", (_w-_badCloudRightSize.x) * 0.5f);
        tween2.setEaseType(GoEaseType.ExpoOut);
        if (! canceled)
        {
            tween2.setDelay(1f);
        }
        _badCloudRightAnim = Go.to(_badCloudRight, 1.2f, tween2);
    }

    /// <summary>
    /// Bad clouds out animation.
    /// </summary>
    public void BadCloudsOut()
    {
        // A slide-in still running would drive x against the slide-out.
        CancelBadCloudsAnims();
        // Only visible clouds are moved. Only the left tween carries the completion handler, which
        // hides both clouds and clears both references.
        if (_badCloudLeft.isVisible)
        {
            var tween = new GoTweenConfig().floatProp("x", (-_w - _badCloudLeftSize.x) * 0.5f).onComplete(HandleBadCloudOut);
            tween.setEaseType(GoEaseType.ExpoIn);
            _badCloudLeftAnim = Go.to(_badCloudLeft, 1.2f, tween); 
        }
        
        if (_badCloudRight.isVisible)
        {
            var tween2 = new GoTweenConfig().floatProp("x", (_w + _badCloudRightSize.x) * 0.5f);
            tween2.setEaseType(GoEaseType.ExpoIn);
            _badCloudRightAnim = Go.to(_badCloudRight, 1.2f, tween2);
        }
    }

    /// <summary>
    /// On bad clouds out end.
    /// </summary>
    public void HandleBadCloudOut(AbstractGoTween tween)
    {
        // Runs when the left cloud's slide-out ends; the right cloud's tween also lasts 1.2 s.
        _badCloudLeft.isVisible = _badCloudRight.isVisible = false;
        _badCloudLeftAnim = _badCloudRightAnim = null;
    }

    /// <summary>
    /// Gets or sets weather.
    /// </summary>
    public virtual WeatherType weather
    {
        get
        {
            return _weather;
        }
        set
        {
            // Unchanged values are ignored. Clouds are updated before the ray lengths, which use
            // the default 0.7 s ± 0.2 s animation.
            if (_weather != value)
            {
                _weather = value;
                UpdateClouds();
                UpdateSunRaysLength();
            }
        }
    }

    /// <summary>
    /// Gets or sets dungeon mode.
    /// </summary>
    public virtual bool modeDungeon
    {
        get
        {
            return _modeDungeon;
        }
        set
        {
            if (_modeDungeon != value)
            {
                // The flag is stored before the calls below. Entering the mode does not call the
                // guarded methods, and leaving it needs UpdateClouds and UpdateSunMoonCycle to see
                // the flag already cleared so their dungeon guards pass.
                _modeDungeon = value;
                if (_modeDungeon)
                {
                    _clouds.Out();
                    BadCloudsOut();
                    // Added last, the wall draws over every other child.
                    AddChild(_dungeonWall);
                    // Stopping the bodies' tweens ends their loops while the sun/moon layer is
                    // hidden; Start restarts them when dungeon mode ends.
                    if (_spriteSun != null)
                    {
                        _spriteSun.Stop();
                    }
                    if (_spriteMoon != null)
                    {
                        _spriteMoon.Stop();
                    }
                }
                else
                {
                    // UpdateSunMoonCycle returned early throughout dungeon mode, so it is rerun
                    // with init to place the body for the current progress and to create or remove
                    // the sun or moon as needed.
                    UpdateClouds();
                    RemoveChild(_dungeonWall);
                    UpdateSunMoonCycle(false, true);
                    if (_spriteSun != null)
                    {
                        _spriteSun.Start();
                    }
                    if (_spriteMoon != null)
                    {
                        _spriteMoon.Start();
                    }
                }
                // The clouds are handled by Out and In above, not by this visibility switch; out of
                // dungeon mode the sun and moon layer keeps what UpdateSunMoonCycle set.
                _stars.isVisible = _ground.isVisible = _sky.isVisible = ! _modeDungeon;
                if (_modeDungeon) _overSky.isVisible = false;
            }
        }
    }

    /// <summary>
    /// Flash white.
    /// </summary>
    public virtual void FlashWhite()
    {
        // In dungeon mode the sky is hidden, so the white flash goes to the wall; the black, red
        // and custom flashes always go to the sky.
        if (_modeDungeon)
        {
            FxUtils.Flash(_dungeonWall, new Color(1f, 1f, 1f));
        }
        else
        {
            _sky.FlashWhite();
        }
    }

    /// <summary>
    /// Flash black.
    /// </summary>
    public virtual void FlashBlack()
    {
        _sky.FlashBlack();
    }

    /// <summary>
    /// Flash red.
    /// </summary>
    public virtual void FlashRed()
    {
        _sky.FlashRed();
    }

    /// <summary>
    /// Flash.
    /// </summary>
    public virtual void Flash(float duration, Color startBottomColor, Color startTopColor)
    {
        _sky.Flash(duration, startBottomColor, startTopColor);
    }

    /// <summary>
    /// Start animation loop.
    /// </summary>
    protected void StartUpdating()
    {
        // The _updating flag keeps HandleUpdate subscribed at most once.
        if (! _updating)
        {
            _updating = true;
            Futile.instance.SignalUpdate += HandleUpdate;
        }
    }

    /// <summary>
    /// Stop antimation loop.
    /// </summary>
    protected void StopUpdating()
    {
        if (_updating)
        {
            _updating = false;
            Futile.instance.SignalUpdate -= HandleUpdate;
        }
    }

    /// <summary>
    /// Scroll bg.
    /// </summary>
    public void Scroll(float addX)
    {
        // Offsets add up, so several calls made before the loop catches up are combined.
        _groundScrollXGoal += addX;
        StartUpdating();
    }

    /// <summary>
    /// On frame end.
    /// </summary>
    protected void HandleUpdate()
    {
        // Works in two stages. _groundScrollX advances toward the goal at 400 units per second and
        // is clamped to it, and the ground then closes 10% of its remaining gap each frame.
        // Example: with a goal of 100, both values at 0 and a 0.016 s frame, _groundScrollX
        // becomes 6.4 and the ground moves 0.64. _groundScrollX only increases, so the loop
        // follows positive Scroll amounts.
        if (_groundScrollX < _groundScrollXGoal)
        {
            _groundScrollX += Time.deltaTime * 400f;
            if (_groundScrollX >= _groundScrollXGoal)
            {
                _groundScrollX = _groundScrollXGoal;
            }
        }
        else if (_ground.scrollX >= _groundScrollXGoal - 0.5f)
        {
            // Stops once the ground is within 0.5 of the goal; this frame's easing step below
            // still applies.
            StopUpdating();
        }
        // Each plane receives the same delta as the ground and applies it through its own Scroll.
        var diff = (_groundScrollX - _ground.scrollX) * 0.1f;
        _ground.scrollX += diff;
        foreach (FEndlessScroll bg2 in _endlessScrollBgs)
        {
            bg2.Scroll(diff);
        }
    }
}
