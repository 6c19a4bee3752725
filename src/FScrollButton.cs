using UnityEngine;

/// <summary>
/// Button for the content of an FScrollContainer: a touch that moves farther than the drag start
/// distance is a scroll, not a click, so the press is cancelled (no release is signalled) and the
/// rest of the touch goes to the scroll container the button is in.
/// </summary>
public class FScrollButton : FButton
{
    protected Vector2 _touchStart;
    protected bool _dragged;
    protected FScrollContainer _scrollContainer;

    public FScrollButton(string upElementName, string downElementName) :
    base(upElementName, downElementName)
    {
    }

    public override bool HandleSingleTouchBegan(FTouch touch)
    {
        _dragged = false;
        _scrollContainer = null;
        _touchStart = touch.position;
        return base.HandleSingleTouchBegan(touch);
    }

    public override void HandleSingleTouchMoved(FTouch touch)
    {
        if(_dragged)
        {
            if(_scrollContainer != null)
            {
                _scrollContainer.HandleSingleTouchMoved(touch);
            }
            return;
        }
        if((touch.position - _touchStart).magnitude > FScrollContainer.DRAG_START_DISTANCE)
        {
            _dragged = true;
            base.HandleSingleTouchCanceled(touch);

            // The scroll container takes the touch from where it began, so the content follows it
            // from there.
            FScrollContainer scrollContainer = FindScrollContainer();
            FTouch began = new FTouch(touch);
            began.position = _touchStart;
            began.phase = TouchPhase.Began;
            if(scrollContainer != null && scrollContainer.HandleSingleTouchBegan(began))
            {
                _scrollContainer = scrollContainer;
                _scrollContainer.HandleSingleTouchMoved(touch);
            }
            return;
        }
        base.HandleSingleTouchMoved(touch);
    }

    public override void HandleSingleTouchEnded(FTouch touch)
    {
        if(_dragged)
        {
            _dragged = false;
            if(_scrollContainer != null)
            {
                _scrollContainer.HandleSingleTouchEnded(touch);
                _scrollContainer = null;
            }
            return;
        }
        base.HandleSingleTouchEnded(touch);
    }

    public override void HandleSingleTouchCanceled(FTouch touch)
    {
        if(_dragged)
        {
            _dragged = false;
            if(_scrollContainer != null)
            {
                _scrollContainer.HandleSingleTouchCanceled(touch);
                _scrollContainer = null;
            }
            return;
        }
        base.HandleSingleTouchCanceled(touch);
    }

    protected FScrollContainer FindScrollContainer()
    {
        FContainer parent = container;
        while(parent != null)
        {
            FScrollContainer scrollContainer = parent as FScrollContainer;
            if(scrollContainer != null)
            {
                return scrollContainer;
            }
            parent = parent.container;
        }
        return null;
    }
}
