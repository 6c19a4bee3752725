// Stand-in for Futile's Color extension methods (Futile 2D framework utilities).
using UnityEngine;

public static class FutileColorExtensions
{
    /// <summary>
    /// The same colour with another alpha.
    /// </summary>
    public static Color CloneWithNewAlpha(this Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }
}
