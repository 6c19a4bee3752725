using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A width x height view on a content of its own size (SetContentSize), both centred on the
/// origin; the content's children go in contentContainer. Moving the content is clamped so the
/// view never goes past the content's edges (a content smaller than the view stays centred).
/// Dragging a touch that began in the view scrolls the content; when the touch ends the content
/// goes to the nearest magnet, if there are any. It is a single-touch target behind its content, so
/// it gets the touches no node in front takes; an FScrollButton in the content hands it the touches
/// that turn into drags.
/// </summary>
public class FScrollContainer : FSizedContainer, FSingleTouchableInterface
{
    /// <summary>
    /// Distance in points a touch moves before it is a drag rather than a tap.
    /// </summary>
    internal const float DRAG_START_DISTANCE = 8f;

    protected const float MAGNET_DURATION = 0.25f;

    protected FContainer _contentContainer;
    protected float _contentWidth;
    protected float _contentHeight;
    protected List<Vector2> _magnets = new List<Vector2>();

    protected GoTween _moveTween;

    protected bool _dragging;
    protected Vector2 _touchStart;
    protected Vector2 _touchLast;

    public FScrollContainer(float width, float height)
    {
        _width = width;
        _height = height;
        _contentWidth = width;
        _contentHeight = height;
        _contentContainer = new FContainer();
        AddChild(_contentContainer);
        EnableSingleTouch();
    }

    /// <summary>
    /// Holds the scrolled nodes; its position is the scroll offset.
    /// </summary>
    public FContainer contentContainer
    {
        get { return _contentContainer; }
    }

    /// <summary>
    /// Points of the content (contentContainer coordinates): after a drag, the content moves so the
    /// nearest one comes to the centre of the view (as near as the limits allow).
    /// </summary>
    public List<Vector2> magnets
    {
        get { return _magnets; }
    }

    /// <summary>
    /// Sets the size of the view and keeps the content within the new limits.
    /// </summary>
    public void SetSize(float width, float height)
    {
        _width = width;
        _height = height;
        Clamp();
    }

    /// <summary>
    /// Sets the size of the content and keeps it within the new limits.
    /// </summary>
    public void SetContentSize(float width, float height)
    {
        _contentWidth = width;
        _contentHeight = height;
        Clamp();
    }

    /// <summary>
    /// Moves the content by delta (clamped to the limits), at once or over duration seconds.
    /// </summary>
    public void MoveContentBy(Vector2 delta, float duration)
    {
        MoveContentTo(_contentContainer.GetPosition() + delta, duration);
    }

    /// <summary>
    /// Moves the content as little as needed (and as the limits allow) for the zone, a rect in
    /// contentContainer coordinates, to be inside the view, at once or over duration seconds.
    /// </summary>
    public void MoveToMakeContentZoneVisible(Rect zone, float duration)
    {
        Vector2 pos = _contentContainer.GetPosition();
        pos.x = ShiftToShow(pos.x, zone.xMin, zone.xMax, _width);
        pos.y = ShiftToShow(pos.y, zone.yMin, zone.yMax, _height);
        MoveContentTo(pos, duration);
    }

    protected static float ShiftToShow(float offset, float min, float max, float viewSize)
    {
        float half = viewSize * 0.5f;
        if(max + offset > half)
        {
            offset = half - max;
        }
        if(min + offset < -half)
        {
            offset = -half - min;
        }
        return offset;
    }

    protected void MoveContentTo(Vector2 pos, float duration)
    {
        StopMoveTween();
        pos = ClampPosition(pos);
        if(duration <= 0f)
        {
            _contentContainer.SetPosition(pos);
            return;
        }
        GoTweenConfig config = new GoTweenConfig()
            .floatProp("x", pos.x)
            .floatProp("y", pos.y)
            .setEaseType(GoEaseType.QuartOut)
            .onComplete(HandleMoveTweenComplete);
        _moveTween = Go.to(_contentContainer, duration, config);
    }

    protected void HandleMoveTweenComplete(AbstractGoTween tween)
    {
        if(tween == _moveTween)
        {
            _moveTween = null;
        }
    }

    protected void StopMoveTween()
    {
        if(_moveTween != null)
        {
            _moveTween.destroy();
            _moveTween = null;
        }
    }

    /// <summary>
    /// Largest offset of the content from the centre along one axis: half of what the content
    /// exceeds the view by, 0 when it does not.
    /// </summary>
    protected static float Limit(float contentSize, float viewSize)
    {
        return Mathf.Max(0f, (contentSize - viewSize) * 0.5f);
    }

    protected Vector2 ClampPosition(Vector2 pos)
    {
        float limitX = Limit(_contentWidth, _width);
        float limitY = Limit(_contentHeight, _height);
        return new Vector2(Mathf.Clamp(pos.x, -limitX, limitX), Mathf.Clamp(pos.y, -limitY, limitY));
    }

    protected void Clamp()
    {
        StopMoveTween();
        _contentContainer.SetPosition(ClampPosition(_contentContainer.GetPosition()));
    }

    protected bool IsInView(Vector2 globalPosition)
    {
        Vector2 local = GlobalToLocal(globalPosition);
        return Mathf.Abs(local.x) <= _width * 0.5f && Mathf.Abs(local.y) <= _height * 0.5f;
    }

    /// <summary>
    /// Takes a touch that begins in the view (and that no node in front took).
    /// </summary>
    public bool HandleSingleTouchBegan(FTouch touch)
    {
        _dragging = false;
        if(!IsAncestryVisible() || !IsInView(touch.position))
        {
            return false;
        }
        _touchStart = touch.position;
        _touchLast = touch.position;
        return true;
    }

    /// <summary>
    /// Once the touch has moved farther than the drag start distance, the content follows it.
    /// </summary>
    public void HandleSingleTouchMoved(FTouch touch)
    {
        if(!_dragging && (touch.position - _touchStart).magnitude > DRAG_START_DISTANCE)
        {
            _dragging = true;
            StopMoveTween();
        }
        if(_dragging)
        {
            Vector2 delta = GlobalToLocal(touch.position) - GlobalToLocal(_touchLast);
            _contentContainer.SetPosition(ClampPosition(_contentContainer.GetPosition() + delta));
            _touchLast = touch.position;
        }
    }

    public void HandleSingleTouchEnded(FTouch touch)
    {
        EndDrag();
    }

    public void HandleSingleTouchCanceled(FTouch touch)
    {
        EndDrag();
    }

    protected void EndDrag()
    {
        if(_dragging)
        {
            _dragging = false;
            GoToNearestMagnet();
        }
    }

    protected void GoToNearestMagnet()
    {
        if(_magnets.Count == 0)
        {
            return;
        }
        Vector2 pos = _contentContainer.GetPosition();
        Vector2 best = pos;
        float bestDistance = float.MaxValue;
        foreach(Vector2 magnet in _magnets)
        {
            Vector2 target = ClampPosition(-magnet);
            float distance = (target - pos).sqrMagnitude;
            if(distance < bestDistance)
            {
                bestDistance = distance;
                best = target;
            }
        }
        MoveContentTo(best, MAGNET_DURATION);
    }
}
