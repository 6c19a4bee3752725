// Stand-in for Futile's FSingleTouchableInterface (Futile 2D framework): a node that may claim a
// touch when it begins (return true) and then gets its moves, end or cancel.
public interface FSingleTouchableInterface
{
    bool HandleSingleTouchBegan(FTouch touch);
    void HandleSingleTouchMoved(FTouch touch);
    void HandleSingleTouchEnded(FTouch touch);
    void HandleSingleTouchCanceled(FTouch touch);
}
