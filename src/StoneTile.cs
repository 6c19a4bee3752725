/// <summary>
/// Stone tile: a plain block shown with the "stone" element.
/// </summary>
public class StoneTile : GridTile
{
	public StoneTile(Grid grid, int r, int c) : base(grid, r, c)
	{
		_type0 = TileType.Stone;
	}

	public override void CreateViewHierarchy()
	{
		SetSprite("stone");
	}
}
