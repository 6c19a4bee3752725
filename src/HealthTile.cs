using UnityEngine;

/// <summary>
/// Food tile. Merged into a character it heals MergeValue. From level FIRST_POTION_LEVEL it is a
/// vigor potion that also raises the maximum life.
/// </summary>
public class HealthTile : ProgressTile
{
	/// <summary>
	/// Levels 0 and 1 (heal 2 and 4) are food; levels 2 to 6 are potions of max life levels 0 to
	/// 4.
	/// </summary>
	public const int FIRST_POTION_LEVEL = 2;

	public HealthTile(Grid grid, int r, int c) : base(grid, r, c)
	{
		_type0 = TileType.Health;
	}

	/// <summary>
	/// Element of a food level, "food0" to "food6"; levels out of range are clamped.
	/// </summary>
	static public string ElementName(int level)
	{
		return "food" + Mathf.Clamp(level, 0, Config.MAX_ITEM_LEVEL);
	}

	/// <summary>
	/// The level given to CharacterTile.ImproveMaxLife, or -1 for plain food.
	/// </summary>
	public int ImproveMaxLifeLevel()
	{
		if (_type1 < FIRST_POTION_LEVEL)
		{
			return -1;
		}
		return _type1 - FIRST_POTION_LEVEL;
	}

	public override void CreateViewHierarchy()
	{
		SetSprite(ElementName(_type1));
	}

	public override void MergeActionOnCharacter(CharacterTile tile)
	{
		// The maximum is raised first, so the heal can fill the new room. Only the hero's: an
		// enemy's maximum is its kind's life, which a merge or a downgrade sets back.
		int level = ImproveMaxLifeLevel();
		if (level >= 0 && tile.type1 == 0)
		{
			tile.ImproveMaxLife(level);
		}
		tile.EatHeal(MergeValue());
	}

	protected override void UnkownItemAction()
	{
		_grid.AchievementUnknownFood();
	}
}
