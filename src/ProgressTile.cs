/*
 * Tile whose type1 is a merge level: merging raises the level, rebuilds the view and requests the
 * combine tutorial, and level n is worth 2^(n+1).
 */
using UnityEngine;

public class ProgressTile : GridTile
{
	public ProgressTile(Grid grid , int r , int c) : base(grid , r , c)
	{

	}

	protected virtual void UnkownItemAction()
	{
	}

	public override void Merge(GridTile tile)
	{
		mergedInTurn = true;
		_type1++;
		// Reaching level 6, worth 128, calls the UnkownItemAction hook.
		if(_type1 >= 6)
		{
			UnkownItemAction();
		}

		CreateViewHierarchy();


        TutoManager.instance.RequestShowTutoEndOfTurn(TutoType.Combine , this, Vector2.zero, null);
	}

	protected int MergeValue()
	{
		return MergeValue(_type1);
	}

	static public int MergeValue(int type)
	{
		int retVal = 2;
		for(int i = 0 ; i < type ; i++)
		{
			retVal *= 2;
		}
		return retVal;
	}

    static public int TypeFromMergeValue(int val)
    {
        // val = 2 => type = 0
        // val = 4 => type = 1
        // val = 8 => type = 2
        // val = 16 => type = 3
        // val = 32 => type = 4
        if(val == 0)
        {
            return -1;
        }

        if(val == 1)
        {
            return 0;
        }

        // Subtracting 1 keeps exact powers of two from rounding up: 16 gives floor(log2 15) = 3.
        return Mathf.FloorToInt(Mathf.Log(val - 1) / Mathf.Log(2));
    }
}
