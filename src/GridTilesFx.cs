/// <summary>
/// Times an effect on a grid: Go hooks HandleUpdate to Futile's per-frame signal, which subtracts
/// frame time from the countdown and calls Stop, unhooking it, once it reaches zero.
/// </summary>
public class GridTilesFx{

	protected Grid _grid;

	protected float _duration;
	protected float _countdown;

	public GridTilesFx(Grid grid){

		_grid = grid;
	}

	public virtual void Go(float duration){

		_duration = _countdown = duration;
		Futile.instance.SignalUpdate += HandleUpdate;
	}

	public virtual void Stop(){

		// Resetting to the full duration leaves the countdown ready for the next Go.
		_countdown = _duration;
		Futile.instance.SignalUpdate -= HandleUpdate;
	}

	protected virtual void HandleUpdate(){

		_countdown -= UnityEngine.Time.deltaTime;
		if(_countdown <= 0){

			Stop();
		}
	}
}
