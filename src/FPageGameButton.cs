/*
 * Turns a press into a page gesture. When a held touch slides off the button, the touch is offered
 * to the owning page. If the page accepts it, the button cancels its own press and forwards the
 * rest of that touch to the page until it ends or is cancelled.
 */
using UnityEngine;

public class FPageGameButton : FButton
{
    protected PageGame _page;
    /// <summary>
    /// Set while the current touch belongs to the page. It is cleared on end or cancel, so the next
    /// touch starts on the button again.
    /// </summary>
    protected bool _passToPage;

    public FPageGameButton (PageGame page, string upElementName, string downElementName, string overElementName, string clickSoundName) : base(upElementName, downElementName, overElementName, clickSoundName) {
        _page = page;
    }

    // SINGLE TOUCH
    public override bool HandleSingleTouchBegan(FTouch touch) {
        // While the ads manager claims touches, returning false keeps the button from starting a
        // press.
        if (MyAdsManager.Instance.CatchesTouches()) {
            return false;
        }
        return base.HandleSingleTouchBegan(touch);
    }
    
    public override void HandleSingleTouchMoved(FTouch touch) {
        if (_passToPage) {
            _page.HandleSingleTouchMoved(touch);
        } else {
            bool wasTouchDown = _isTouchDown;
            base.HandleSingleTouchMoved(touch);
            // The hand-off happens only at the moment of sliding off: the touch was down before
            // the base update and is no longer down after it.
            if (!_isTouchDown && wasTouchDown) {
                // left button while down -> pass controls to the page
                if (_page.HandleSingleTouchBegan(touch)) {
                    _passToPage = true;
                    base.HandleSingleTouchCanceled (touch);
                }
            }
        }
    }
    
    public override void HandleSingleTouchEnded(FTouch touch) {
        if (_passToPage) {
            _page.HandleSingleTouchEnded(touch);
            _passToPage = false;
        } else {
            base.HandleSingleTouchEnded(touch);
        }
    }
    
    public override void HandleSingleTouchCanceled(FTouch touch) {
        if (_passToPage) {
            _page.HandleSingleTouchCanceled(touch);
            _passToPage = false;
        } else {
            base.HandleSingleTouchCanceled(touch);
        }
    }
}
