/*
 * A mutable row and column pair for grid positions; Add, Sub and Copy change this instance in
 * place instead of returning a new one, so every holder of the same reference sees the change.
 */
using UnityEngine;

public class TileCoords
{
    public  int r;
    public  int c;

    #region Constructors
    public TileCoords(int r_, int c_)
    {
        r = r_;
        c = c_;
    }

    /// <summary>
    /// Copies the values, so later changes to either object leave the other alone.
    /// </summary>
    public TileCoords(TileCoords toClone)
    {
        Copy(toClone);
    }

    public TileCoords(GridTile tile)
    {
        r = tile.r;
        c = tile.c;
    }
    #endregion

    public void Add(TileCoords addIt)
    {
        r += addIt.r;
        c += addIt.c;
    }

    /// <summary>
    /// Offsets by a scaled step, e.g. (1,2) plus (0,1) times 3 gives (1,5).
    /// </summary>
    public void Add(TileCoords addIt, int multiplicator)
    {
        r += addIt.r * multiplicator;
        c += addIt.c * multiplicator;
    }

    public void Sub(TileCoords subIt)
    {
        r -= subIt.r;
        c -= subIt.c;
    }
    public void Sub(TileCoords subIt, int multiplicator)
    {
        r -= subIt.r * multiplicator;
        c -= subIt.c * multiplicator;
    }

    public void Copy(TileCoords toClone)
    {
        r = toClone.r;
        c = toClone.c;
    }


    public override string ToString()
    {
        return string.Format("[TileCoords r=" + r + " c=" + c + "]");
    }
}
