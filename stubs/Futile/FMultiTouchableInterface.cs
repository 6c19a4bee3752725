// Stand-in for Futile's FMultiTouchableInterface (Futile 2D framework): gets every touch of each
// frame that has touches.
public interface FMultiTouchableInterface
{
    void HandleMultiTouch(FTouch[] touches);
}
