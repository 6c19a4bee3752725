using UnityEngine;

/// <summary>
/// Shield tile. Merged into a character it offers MergeValue as defense.
/// </summary>
public class DefenseTile : ProgressTile
{
	public DefenseTile(Grid grid, int r, int c) : base(grid, r, c)
	{
		_type0 = TileType.Defense;
	}

	/// <summary>
	/// Element of a shield level, "shield0" to "shield6"; levels out of range are clamped.
	/// </summary>
	static public string ElementName(int level)
	{
		return "shield" + Mathf.Clamp(level, 0, Config.MAX_ITEM_LEVEL);
	}

	public override void CreateViewHierarchy()
	{
		SetSprite(ElementName(_type1));
	}

	public override void MergeActionOnCharacter(CharacterTile tile)
	{
		tile.EatDefense(MergeValue());
	}

	protected override void UnkownItemAction()
	{
		_grid.AchievementUnknownShield();
	}
}
