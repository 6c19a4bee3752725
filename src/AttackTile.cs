using UnityEngine;

/// <summary>
/// Weapon tile. Merged into a character it offers MergeValue as attack; the level above the last
/// known weapon is the legendary one.
/// </summary>
public class AttackTile : ProgressTile
{
	public AttackTile(Grid grid, int r, int c) : base(grid, r, c)
	{
		_type0 = TileType.Attack;
	}

	/// <summary>
	/// Element of a weapon level, "weapon0" to "weapon6"; levels out of range are clamped. The
	/// character overlay appends "_eq", and the hole mask "_eqmsk".
	/// </summary>
	static public string ElementName(int level)
	{
		return "weapon" + Mathf.Clamp(level, 0, Config.MAX_ITEM_LEVEL);
	}

	public override void CreateViewHierarchy()
	{
		SetSprite(ElementName(_type1));
	}

	public override void MergeActionOnCharacter(CharacterTile tile)
	{
		tile.EatAttack(MergeValue());
	}

	protected override void UnkownItemAction()
	{
		_grid.AchievementUnknownWeapon();
	}
}
