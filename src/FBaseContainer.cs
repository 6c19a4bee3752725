/// <summary>
/// Plain container that the scrolling backgrounds (FEndlessScroll, FFiniteScroll) derive from.
/// </summary>
public class FBaseContainer : FContainer
{
}
