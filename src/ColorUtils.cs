using UnityEngine;

public static class ColorUtils
{
    /// <summary>
    /// Blends each channel, alpha included: ratio 0 gives from, 1 gives to (ratio held in [0, 1]).
    /// </summary>
    public static Color InterpolateRGBAColor(Color from, Color to, float ratio)
    {
        if (ratio < 0f)
        {
            ratio = 0f;
        }
        else if (ratio > 1f)
        {
            ratio = 1f;
        }
        return new Color(
            from.r + (to.r - from.r) * ratio,
            from.g + (to.g - from.g) * ratio,
            from.b + (to.b - from.b) * ratio,
            from.a + (to.a - from.a) * ratio);
    }
}
