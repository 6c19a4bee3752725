using System;
using UnityEngine;

/// <summary>
/// A motion streak with a border around it: the border's width (added on each side) and color along
/// the streak come from two more functions of t (0 oldest, 1 newest). Like FMotionStreakSprite, it
/// keeps its values and draws nothing more than its element.
/// </summary>
public class FMotionStreakWithBorderSprite : FMotionStreakSprite
{
    protected Func<float, float> _borderWidthFunction;
    protected Func<float, Color> _borderColorFunction;

    public FMotionStreakWithBorderSprite(string elementName, int maxPositions, Func<float, float> widthFunction, Func<float, Color> colorFunction,
        Func<float, float> borderWidthFunction, Func<float, Color> borderColorFunction)
        : base(elementName, maxPositions, widthFunction, colorFunction)
    {
        _borderWidthFunction = borderWidthFunction;
        _borderColorFunction = borderColorFunction;
    }
}
