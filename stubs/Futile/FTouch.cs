// Stand-in for Futile's FTouch (Futile 2D framework): one touch of this frame, its position in
// stage points (origin at the stage origin, y up) and its phase.
using UnityEngine;

public class FTouch
{
    public Vector2 position;
    public TouchPhase phase;

    public FTouch()
    {
    }

    public FTouch(FTouch other)
    {
        position = other.position;
        phase = other.phase;
    }
}
