// Stand-in for Futile's FTouchManager (Futile 2D framework): turns Unity's mouse into one touch
// per frame and dispatches it. A beginning touch is offered to the single-touch targets front-most
// first (the one drawn last first) until one claims it; its moves, end or cancel then go to that
// target only. Multi-touch targets get the touches of every frame that has some.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FTouchManager
{
    protected List<FSingleTouchableInterface> _singleTouchables = new List<FSingleTouchableInterface>();
    protected List<FMultiTouchableInterface> _multiTouchables = new List<FMultiTouchableInterface>();

    protected FSingleTouchableInterface _theSingleTouchable = null;
    protected bool _isTouching = false;
    protected Vector2 _lastPosition;

    public FTouchManager()
    {
    }

    public void AddSingleTouchTarget(FSingleTouchableInterface touchable)
    {
        if (!_singleTouchables.Contains(touchable)) _singleTouchables.Add(touchable);
    }

    /// <summary>
    /// A removed target that holds the current touch loses it without further calls.
    /// </summary>
    public void RemoveSingleTouchTarget(FSingleTouchableInterface touchable)
    {
        _singleTouchables.Remove(touchable);
        if (_theSingleTouchable == touchable) _theSingleTouchable = null;
    }

    public void AddMultiTouchTarget(FMultiTouchableInterface touchable)
    {
        if (!_multiTouchables.Contains(touchable)) _multiTouchables.Add(touchable);
    }

    public void RemoveMultiTouchTarget(FMultiTouchableInterface touchable)
    {
        _multiTouchables.Remove(touchable);
    }

    /// <summary>
    /// Called by Futile each frame.
    /// </summary>
    public void Update()
    {
        FTouch touch = ReadMouse();
        if (touch == null) return;

        DispatchSingleTouch(touch);

        if (_multiTouchables.Count > 0)
        {
            FTouch[] touches = new FTouch[] { touch };
            List<FMultiTouchableInterface> targets = new List<FMultiTouchableInterface>(_multiTouchables);
            foreach (FMultiTouchableInterface target in targets)
            {
                if (_multiTouchables.Contains(target)) target.HandleMultiTouch(touches);
            }
        }
    }

    /// <summary>
    /// The mouse as this frame's touch, or null when the button is neither down nor just
    /// released.
    /// </summary>
    protected FTouch ReadMouse()
    {
        bool down = Input.GetMouseButtonDown(0);
        bool held = Input.GetMouseButton(0);
        bool up = Input.GetMouseButtonUp(0);
        if (!down && !held && !up)
        {
            _isTouching = false;
            return null;
        }

        Vector3 mouse = Input.mousePosition;
        Vector2 position = Futile.screen.PixelToPoint(new Vector2(mouse.x, mouse.y));

        FTouch touch = new FTouch();
        touch.position = position;
        if (down || !_isTouching)
        {
            if (_isTouching) CancelSingleTouch(position);
            touch.phase = TouchPhase.Began;
        }
        else
        {
            Vector2 delta = position - _lastPosition;
            if (up) touch.phase = TouchPhase.Ended;
            else if (delta.x != 0f || delta.y != 0f) touch.phase = TouchPhase.Moved;
            else touch.phase = TouchPhase.Stationary;
        }
        _lastPosition = position;
        _isTouching = !up;
        return touch;
    }

    protected void CancelSingleTouch(Vector2 position)
    {
        if (_theSingleTouchable == null) return;
        FSingleTouchableInterface target = _theSingleTouchable;
        _theSingleTouchable = null;
        FTouch cancel = new FTouch();
        cancel.position = position;
        cancel.phase = TouchPhase.Canceled;
        target.HandleSingleTouchCanceled(cancel);
    }

    protected void DispatchSingleTouch(FTouch touch)
    {
        if (touch.phase == TouchPhase.Began)
        {
            _theSingleTouchable = null;
            foreach (FSingleTouchableInterface target in TargetsFrontMostFirst())
            {
                if (!_singleTouchables.Contains(target)) continue;
                if (target.HandleSingleTouchBegan(touch))
                {
                    // Only a target still registered after its answer keeps the touch.
                    if (_singleTouchables.Contains(target)) _theSingleTouchable = target;
                    break;
                }
            }
            // A touch that begins and ends within the same frame still ends.
            if (!_isTouching && _theSingleTouchable != null)
            {
                FSingleTouchableInterface claimer = _theSingleTouchable;
                _theSingleTouchable = null;
                FTouch ended = new FTouch(touch);
                ended.phase = TouchPhase.Ended;
                claimer.HandleSingleTouchEnded(ended);
            }
            return;
        }

        if (_theSingleTouchable == null) return;
        FSingleTouchableInterface holder = _theSingleTouchable;
        if (touch.phase == TouchPhase.Moved)
        {
            holder.HandleSingleTouchMoved(touch);
        }
        else if (touch.phase == TouchPhase.Ended)
        {
            _theSingleTouchable = null;
            holder.HandleSingleTouchEnded(touch);
        }
        else if (touch.phase == TouchPhase.Canceled)
        {
            _theSingleTouchable = null;
            holder.HandleSingleTouchCanceled(touch);
        }
    }

    /// <summary>
    /// The registered targets in reverse drawing order: nodes on the stage drawn last come first;
    /// targets that are not nodes on the stage come after them in the order they registered.
    /// </summary>
    protected List<FSingleTouchableInterface> TargetsFrontMostFirst()
    {
        Dictionary<FNode, int> drawOrder = new Dictionary<FNode, int>();
        if (Futile.stage != null) NumberInDrawOrder(Futile.stage, drawOrder);

        List<FSingleTouchableInterface> onStage = new List<FSingleTouchableInterface>();
        List<FSingleTouchableInterface> others = new List<FSingleTouchableInterface>();
        foreach (FSingleTouchableInterface target in _singleTouchables)
        {
            FNode node = target as FNode;
            if (node != null && drawOrder.ContainsKey(node)) onStage.Add(target);
            else others.Add(target);
        }
        onStage.Sort((a, b) => drawOrder[(FNode)b].CompareTo(drawOrder[(FNode)a]));
        onStage.AddRange(others);
        return onStage;
    }

    protected void NumberInDrawOrder(FNode node, Dictionary<FNode, int> drawOrder)
    {
        drawOrder[node] = drawOrder.Count;
        FContainer container = node as FContainer;
        if (container == null) return;
        int count = container.GetChildCount();
        for (int i = 0; i < count; i++)
        {
            NumberInDrawOrder(container.GetChildAt(i), drawOrder);
        }
    }
}
