using UnityEngine;

/// <summary>
/// Makes every tile of the grid breathe strongly, the swing dying out over the duration; the
/// tiles are back at rest when it stops.
/// </summary>
public class GridTilesBreathBoom : GridTilesFx
{
	/// <summary>
	/// Number of full breaths over the duration.
	/// </summary>
	public static float BREATHS = 2f;

	protected float _amplitude;

	public GridTilesBreathBoom(Grid grid) : base(grid)
	{
	}

	public void Go(float duration, float amplitude)
	{
		_amplitude = amplitude;
		Go(duration);
	}

	public override void Stop()
	{
		base.Stop();
		Breath(0f);
	}

	protected override void HandleUpdate()
	{
		float t = _duration > 0 ? 1f - _countdown / _duration : 1f;
		Breath(_amplitude * Mathf.Sin(t * Mathf.PI * 2f * BREATHS) * (1f - t));

		base.HandleUpdate();
	}

	protected void Breath(float ratio)
	{
		foreach (GridTile tile in _grid.tiles)
		{
			if (tile != null)
			{
				tile.Breath(ratio);
			}
		}
	}
}
