/*
 * Pairs a grid tile with the Unix timestamp of its creation, and scans a list for a tile by ==
 * comparison.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DeathAnimTile
{
	public GridTile tile;
    public double time;
	
	public DeathAnimTile(GridTile tile)
	{
		this.tile = tile;
		this.time = TimeUtils.DateTimeToUnixTimestamp(System.DateTime.Now);
	}

	public static bool Contains(GridTile tile, List<DeathAnimTile> list)
	{
		foreach(DeathAnimTile deathAnimTile in list){
			if(deathAnimTile.tile == tile){
				return true;
			}
		}
		return false;
	}
}
