// Stand-in for Futile's FStage (Futile 2D framework): the root container; it is always on the
// stage, and its own x, y, scale and rotation move everything on screen.
public class FStage : FContainer
{
    public FStage()
    {
        _isOnStage = true;
    }

    public override void HandleAddedToStage()
    {
    }

    public override void HandleRemovedFromStage()
    {
    }
}
