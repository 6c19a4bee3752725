// Stand-in for Futile's FTouch (Futile 2D framework): one touch of this frame, its position in
// stage points (origin at the stage origin, y up) and its phase.
using UnityEngine;

public class FTouch
{
    public int fingerId;
    public Vector2 position;
    public Vector2 deltaPosition;
    public TouchPhase phase;
    public int tapCount;

    public FTouch()
    {
    }

    public FTouch(FTouch other)
    {
        fingerId = other.fingerId;
        position = other.position;
        deltaPosition = other.deltaPosition;
        phase = other.phase;
        tapCount = other.tapCount;
    }
}
