// Stand-in for Futile's Rect extension methods (Futile 2D framework utilities).
using UnityEngine;

public static class FutileRectExtensions
{
    /// <summary>
    /// True when the two rectangles overlap by more than an edge.
    /// </summary>
    public static bool CheckIntersect(this Rect rect, Rect otherRect)
    {
        return rect.x < otherRect.x + otherRect.width
            && otherRect.x < rect.x + rect.width
            && rect.y < otherRect.y + otherRect.height
            && otherRect.y < rect.y + rect.height;
    }
}
