/// <summary>
/// Corner of its owner a node is aligned to (ProgressSpriteWithOverlay's label).
/// </summary>
public enum NodeAlign
{
    BOTTOM_LEFT,
    BOTTOM_RIGHT,
    TOP_LEFT
}
