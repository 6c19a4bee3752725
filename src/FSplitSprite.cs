using UnityEngine;

/// <summary>
/// A sprite split in two at a height: the part below splitRatio (0 = bottom edge, 1 = top edge) takes
/// bottomColor and bottomAlpha, the part above takes topColor and topAlpha, as a gauge does.
/// </summary>
public class FSplitSprite : FBicolorSprite
{
    protected float _splitRatio = 1f;

    public FSplitSprite(string elementName) : base(elementName)
    {
    }

    /// <summary>1 (the default) shows the whole sprite in the bottom color.</summary>
    public float splitRatio
    {
        get { return _splitRatio; }
        set { _splitRatio = value; }
    }
}
