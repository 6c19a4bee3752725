using UnityEngine;

/// <summary>
/// Gold tile: merges with gold of the same level and gives nothing to a character.
/// </summary>
public class GoldTile : ProgressTile
{
	public GoldTile(Grid grid, int r, int c) : base(grid, r, c)
	{
		_type0 = TileType.Gold;
	}

	/// <summary>
	/// Element of a gold level, "gold0" to "gold6"; levels out of range are clamped.
	/// </summary>
	static public string ElementName(int level)
	{
		return "gold" + Mathf.Clamp(level, 0, Config.MAX_ITEM_LEVEL);
	}

	public override void CreateViewHierarchy()
	{
		SetSprite(ElementName(_type1));
	}
}
