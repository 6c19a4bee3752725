using UnityEngine;

/// <summary>
/// Random colors and directions, drawn from RXRandom.
/// </summary>
public static class RandomUtils
{
    /// <summary>
    /// Any opaque color.
    /// </summary>
    public static Color RandomColor()
    {
        return new Color(RXRandom.Float(), RXRandom.Float(), RXRandom.Float(), 1f);
    }

    /// <summary>
    /// Each channel of baseColor moved by up to the same channel of variance either way, held in
    /// [0, 1]: a variance channel of 0 keeps that channel of baseColor.
    /// </summary>
    public static Color RandomColor(Color baseColor, Color variance)
    {
        return new Color(
            Vary(baseColor.r, variance.r),
            Vary(baseColor.g, variance.g),
            Vary(baseColor.b, variance.b),
            Vary(baseColor.a, variance.a));
    }

    /// <summary>
    /// A vector of that length in a random direction.
    /// </summary>
    public static Vector2 RandomDirection(float length)
    {
        return RXRandom.Vector2Normalized() * length;
    }

    private static float Vary(float value, float variance)
    {
        if (variance != 0f)
        {
            value += RXRandom.Range(-variance, variance);
        }
        if (value < 0f)
        {
            return 0f;
        }
        return value > 1f ? 1f : value;
    }
}
