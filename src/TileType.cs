/// <summary>
/// Kind of a grid tile. Saved as an int with each tile, so the numbers must not change.
/// </summary>
public enum TileType
{
	Attack = 0,
	Gold = 1,
	Health = 2,
	Defense = 3,
	Character = 4,
	Stone = 5
}
