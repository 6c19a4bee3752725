using UnityEngine;

/// <summary>
/// A sprite showing part of its element: a rectangle given in fractions of the element (x, y from
/// its bottom-left corner, width and height; 0.5 x 1 is the left half). Fractions beyond 1 repeat
/// the image, so the shown size is always the element's size times the rectangle's size.
/// </summary>
public class FSubSprite : FSprite
{
    protected Rect _subRect;

    public FSubSprite(string elementName, Rect subRect) : base(Futile.atlasManager.GetElementWithName(elementName))
    {
        _subRect = subRect;
        UpdateLocalVertices();
    }

    protected override void UpdateLocalVertices()
    {
        Vector2 size = _element != null ? _element.sourceSize : Vector2.zero;
        size.x *= _subRect.width;
        size.y *= _subRect.height;
        _textureRect = new Rect(-_anchorX * size.x, -_anchorY * size.y, size.x, size.y);
    }
}
