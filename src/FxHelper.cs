/// <summary>
/// Tween completion handlers shared by the effects.
/// </summary>
public class FxHelper
{
    private static readonly FxHelper instance = new FxHelper();

    static FxHelper(){}
    private FxHelper(){}

    public static FxHelper Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// As a tween's onComplete: removes the tween's target node from its container.
    /// </summary>
    public void RemoveFromContainer(AbstractGoTween tween)
    {
        GoTween goTween = tween as GoTween;
        FNode node = goTween != null ? goTween.target as FNode : null;
        if (node != null)
        {
            node.RemoveFromContainer();
        }
    }
}
