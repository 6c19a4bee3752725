using UnityEngine;

/// <summary>
/// A split sprite whose split runs from left to right: the part left of splitRatio (0 = left edge,
/// 1 = right edge) takes bottomColor and bottomAlpha, the right part topColor and topAlpha.
/// </summary>
public class FLeftToRightSplitSprite : FSplitSprite
{
    public FLeftToRightSplitSprite(string elementName) : base(elementName)
    {
    }
}
