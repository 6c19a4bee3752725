/*
 * Holds two grid tiles cast to CharacterTile; a tile of any other type becomes null.
 */
using UnityEngine;

public class FightTiles
{
	public CharacterTile tile0;
	public CharacterTile tile1;
	
	public FightTiles(GridTile tile0_, GridTile tile1_)
	{
		tile0 = tile0_ as CharacterTile;
		tile1 = tile1_ as CharacterTile;
	}
}
