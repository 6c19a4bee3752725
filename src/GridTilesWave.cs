using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shock wave from one tile: a circle grows from it over the duration, and each tile the circle
/// reaches is pushed away from the origin, less the farther it is. The tiles then spring back to
/// their goals.
/// </summary>
public class GridTilesWave : GridTilesFx
{
	protected Vector2 _origin;
	protected float _amplitude;
	protected float _reach;
	protected List<GridTile> _pushedTiles = new List<GridTile>();

	public GridTilesWave(Grid grid) : base(grid)
	{
	}

	/// <summary>
	/// The origin tile itself is not pushed. amplitude is the speed given to a neighbour next to
	/// the origin.
	/// </summary>
	public void Start(GridTile tile, float duration, float amplitude)
	{
		_origin = new Vector2(tile.xGoal, tile.yGoal);
		_amplitude = amplitude;
		_pushedTiles.Clear();
		_pushedTiles.Add(tile);

		// The wave ends on the farthest tile of the grid.
		_reach = _grid.tileSize;
		foreach (GridTile t in _grid.tiles)
		{
			if (t != null)
			{
				float dist = (new Vector2(t.xGoal, t.yGoal) - _origin).magnitude;
				if (dist > _reach)
				{
					_reach = dist;
				}
			}
		}

		Go(duration);
	}

	protected override void HandleUpdate()
	{
		float elapsed = _duration - _countdown + Time.deltaTime;
		float radius = _duration > 0 ? _reach * elapsed / _duration : _reach;

		foreach (GridTile t in _grid.tiles)
		{
			if (t == null || t.c < 0 || _pushedTiles.Contains(t))
			{
				continue;
			}
			Vector2 v = new Vector2(t.xGoal, t.yGoal) - _origin;
			float dist = v.magnitude;
			if (dist <= radius)
			{
				_pushedTiles.Add(t);
				// A neighbour one tile away gets the full amplitude; farther tiles get less, down to
				// about 0.6 of it across a 4x4 grid.
				float force = _amplitude * Mathf.Min(1f, _grid.tileSize / Mathf.Max(dist, 1f) * 0.5f + 0.5f);
				v.Normalize();
				t.SmallMoveAddSpeed(v.x * force, v.y * force);
			}
		}

		base.HandleUpdate();
	}
}
