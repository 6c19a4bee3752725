// Stand-in for Futile's FutileParams (Futile 2D framework): what Futile.Init needs, the allowed
// orientations, the resolution levels and where the stage origin sits on the screen.
using System.Collections.Generic;
using UnityEngine;

public class FutileParams
{
    public List<FResolutionLevel> resLevels = new List<FResolutionLevel>();

    /// <summary>
    /// When true, the display scale follows the screen size in proportion to the chosen level, so
    /// the stage keeps the level's size in points.
    /// </summary>
    public bool shouldLerpToNearestResolutionLevel = true;

    /// <summary>
    /// Where point (0,0) of the stage sits, as a fraction of the screen (0.5,0.5 is the centre).
    /// </summary>
    public Vector2 origin = new Vector2(0.5f, 0.5f);

    public FutileParams(bool supportsLandscapeLeft, bool supportsLandscapeRight, bool supportsPortrait, bool supportsPortraitUpsideDown)
    {
    }

    public FResolutionLevel AddResolutionLevel(float maxLength, float displayScale, float resourceScale, string resourceSuffix)
    {
        FResolutionLevel level = new FResolutionLevel(maxLength, displayScale, resourceScale, resourceSuffix);
        resLevels.Add(level);
        resLevels.Sort((a, b) => a.maxLength.CompareTo(b.maxLength));
        return level;
    }
}
