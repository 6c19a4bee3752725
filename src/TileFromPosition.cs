/*
 * Pairs a grid tile with a source position; NULL_VECTOR2 marks the lack of a position when only
 * the tile is given.
 */
using UnityEngine;

public class TileFromPosition
{
    public static Vector2 NULL_VECTOR2 = new Vector2(-1000000, -1000000);
    
	public GridTile tile;
	public Vector2 fromPosition;
	
	public TileFromPosition(GridTile tile) : this(tile, NULL_VECTOR2)
	{
		
	}
	
	public TileFromPosition(GridTile tile, Vector2 fromPosition)
	{
		this.tile = tile;
		this.fromPosition = fromPosition;
	}
}
