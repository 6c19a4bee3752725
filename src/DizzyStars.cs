using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Visual effect of dizzy stars.
/// </summary>
public class DizzyStars : FSizedContainer
{
    //
    // Constants.
    //

    /// <summary>Stars count.</summary>
    protected int _count;

    //
    // Variables.
    //

    /// <summary>Has been initialized?</summary>
    protected bool _inited;

    /// <summary>Current spinning angle.</summary>
    protected float _angle;

    /// <summary>Angle gap.</summary>
    protected float _anlgeGap;

    /// <summary>Stars.</summary>
    protected List<FSprite> _sprites;

    /// <summary>Reference to a follow node, on global coordinates.</summary>
    protected FNode _globalFollowNode;

    /// <summary>Offset on the global follow node.</summary>
    protected Vector2 _globalFollowNodeOffset;

    /// <summary>Fading animation.</summary>
    protected GoTween _fading;

    /// <summary>Remaining time to live.</summary>
    protected float _remainingTime;

    /// <summary>Fade in/out duration.</summary>
    protected float _fadeDuration;

    /// <summary>Should be removed from it's parent when dead?</summary>
    protected bool _removeAfter;

    /// <summary>Is the effect playing?</summary>
    protected bool _running;

    /// <summary>X radius.</summary>
    protected float _xRadius;

    /// <summary>Y radius.</summary>
    protected float _yRadius;

    /// <summary>Y limit where decorations goes under or behind.</summary>
    protected float _yLimit;

    //
    // Public.
    //

    /// <summary>
    /// Constructor.
    /// </summary>
    public DizzyStars(int count)
    {
        _count = count;
        _inited = false;
        // Radians between neighbouring stars, spreading them evenly round the ellipse; with 5
        // stars the gap is 2π/5, about 1.257. A count of zero yields an infinite gap.
        _anlgeGap = 2f * Mathf.PI / _count;
    }

    /// <summary>
    /// Initial setup.
    /// </summary>
    protected void Setup()
    {
        _sprites = new List<FSprite>();
        for (int i = 0; i < _count; i++)
        {
            FSprite sprite;
            sprite = new FSprite("pstar");
            AddChild(sprite);
            _sprites.Add(sprite);
        }
        // Positions the stars before ordering them, so Reorder sorts on real y values rather than
        // all zeros.
        Update();
        Reorder();
        _inited = true;
    }

    /// <summary>
    /// Start effect.
    /// </summary>
    public void Start(float size, float duration, float fadeDuration, bool removeAfter)
    {
        Start(size, duration, fadeDuration, removeAfter, null, Vector2.zero);
    }

    /// <summary>
    /// Start effect.
    /// </summary>
    public void Start(float size, float duration, float fadeDuration, bool removeAfter, FNode globalFollowNode, Vector2 globalFollowNodeOffset)
    {
        if (! _running)
        {
            if (! _inited)
            {
                Setup();
                // Starts invisible so the alpha tween below fades in from 0 on the first run.
                alpha = 0f;
            }
            _fadeDuration = fadeDuration;
            _globalFollowNode = globalFollowNode;
            _globalFollowNodeOffset = globalFollowNodeOffset;
            _width = size;
            // The ring is a flat ellipse, a quarter as tall as it is wide; size 80 gives width 80,
            // height 20, radii 40 and 10, and a layering limit of 8.
            _height = _width * 0.25f;
            _xRadius = _width * 0.5f;
            _yRadius = _height * 0.5f;
            _yLimit = _yRadius * 0.8f;
            _remainingTime = duration;
            // Guarantees room for a full fade-in and fade-out plus 0.1 s; with a 0.5 s fade, a 0.3
            // s duration becomes 1.1 s.
            if (_remainingTime < 2f * _fadeDuration + 0.1f)
            {
                _remainingTime = 2f * _fadeDuration + 0.1f;
            }
            _removeAfter = removeAfter;
            _running = true;
            // Subscribed once per run because of the _running guard; StopHandleUpdate or removal
            // from the stage unsubscribes it. A Stop still fading out left it subscribed, and its
            // StopHandleUpdate is destroyed below, so that subscription is dropped first.
            Futile.instance.SignalUpdate -= HandleUpdate;
            Futile.instance.SignalUpdate += HandleUpdate;
            // A fade-out still in flight from an earlier Stop is destroyed so it cannot drive
            // alpha down again or call StopHandleUpdate mid-run.
            if (_fading != null)
            {
                _fading.destroy();
            }
            var cfg = new GoTweenConfig().floatProp("alpha", 1f, false);
            cfg.onComplete(FadingInEnd);
            _fading = Go.to(this, fadeDuration, cfg);

            var cfg0 = new GoTweenConfig();
            cfg0.oscillateFloatProp("rotation", 45f, 0.25f);
            // The rotation wobble runs for the whole remaining time and no reference to it is
            // kept, so Stop does not cancel it.
            var tween0 = Go.to(this,  _remainingTime, cfg0);
        }
    }

    /// <summary>
    /// Callback called when fading in animation has finished.
    /// </summary>
    protected void FadingInEnd(AbstractGoTween tween)
    {
        _fading = null;
    }

    /// <summary>
    /// Stop effect.
    /// </summary>
    public void Stop()
    {
        if (_running)
        {
            // Cleared at once so Start can run again during the fade-out, and so HandleUpdate,
            // which keeps running until the fade ends, does not call Stop again.
            _running = false;
            if (_fading != null)
            {
                _fading.destroy();
            }
            var cfg = new GoTweenConfig().floatProp("alpha", 0f, false);
            cfg.onComplete(StopHandleUpdate);
            _fading = Go.to(this, _fadeDuration, cfg);
        }
    }

    /// <summary>
    /// Stop animation at the end of stop fading animation.
    /// </summary>
    protected void StopHandleUpdate(AbstractGoTween tween)
    {
        _fading = null;
        // Unsubscribed only once the fade-out completes, so the stars keep spinning while they
        // fade.
        Futile.instance.SignalUpdate -= HandleUpdate;
        if (_removeAfter)
        {
            RemoveFromContainer();
        }
    }

    /// <summary>
    /// Reorder sprites.
    /// </summary>
    protected void Reorder()
    {
        // Sorts a copy by descending y, then moves each star to the front in turn, which leaves
        // the lowest star, visually the nearest, on top.
        var arr = new List<FSprite>(_sprites);
        var i = arr.Count;
        while (i-- > 0)
        {
            var j = i;
            // Compares i with every element before it, from i - 1 down to 0.
            while (j-- > 0)
            {
                if (arr[j].y < arr[i].y)
                {
                    var tmp = arr[i];
                    arr[i] = arr[j];
                    arr[j] = tmp;
                }
            }
        }
        for (i = 0; i < arr.Count; ++i)
        {
            arr[i].MoveToFront();
        }
    }

    /// <summary>
    /// Update loop.
    /// </summary>
    protected void Update()
    {
        var o = _angle;
        for (int i = 0; i < _count; i++)
        {
            var s = _sprites[i];
            s.x = _xRadius * Mathf.Cos(o);
            s.y = _yRadius * Mathf.Sin(o);
            // Stars low on the ellipse pass in front and high ones go behind; the ±_yLimit band
            // between them leaves the draw order unchanged.
            if (s.y < -_yLimit)
            {
                if (s != GetChildAt(_count - 1))
                {
                    s.MoveToFront();
                }
            }
            else if (s.y > _yLimit)
            {
                if (s != GetChildAt(0))
                {
                    s.MoveToBack();
                }
            }
            // The scale depends on y: 1 at the bottom of the ellipse and 0.7 at the top, giving a
            // depth cue.
            s.scale = 1f - 0.3f * (s.y + _yRadius) / _height;
            o += _anlgeGap;
        }
        if (_globalFollowNode != null) 
        {
            // Follows only while the target is still attached to a container, otherwise the ring
            // stays at its last position.
            if (_globalFollowNode.container != null)
            {
                SetPosition(_globalFollowNode.LocalToGlobal(_globalFollowNodeOffset));
            }
        }
    }

    /// <summary>
    /// Animation update loop.
    /// </summary>
    protected void HandleUpdate()
    {
        // Spins at 5 radians per second, roughly 0.8 turns per second.
        _angle += Time.deltaTime * 5.0f;
        Update();
        _remainingTime -= Time.deltaTime;
        if (_remainingTime <= 0f)
        {
            Stop();
        }
    }

    //
    // Wrapper overrides.
    //

    /// <summary>
    /// Clean up before removing from parent.
    /// </summary>
    public override void HandleRemovedFromStage()
    {
        // Guards against the update signal still firing after the node leaves the stage before its
        // fade-out has ended.
        Futile.instance.SignalUpdate -= HandleUpdate;
    }
}
