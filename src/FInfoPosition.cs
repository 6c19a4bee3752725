/// <summary>
/// Screen edge an info panel (FInfo, FSizedInfo) sticks to.
/// </summary>
public enum FInfoPosition
{
    Left,
    Right,
    Bottom,
    Top
}
