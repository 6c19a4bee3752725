using UnityEngine;

/// <summary>
/// A horizontal band of a given width made of three elements: the left and right ends at their own
/// size, the middle one stretched between them. Centred on the node's origin.
/// </summary>
public class FHorizontlaThreeBandsSprite : FContainer
{
    protected FSprite _left;
    protected FSprite _middle;
    protected FSprite _right;

    public FHorizontlaThreeBandsSprite(string leftElementName, string middleElementName, string rightElementName, float width)
    {
        _left = new FSprite(leftElementName);
        _middle = new FSprite(middleElementName);
        _right = new FSprite(rightElementName);
        AddChild(_left);
        AddChild(_middle);
        AddChild(_right);

        float leftWidth = _left.textureRect.width;
        float rightWidth = _right.textureRect.width;
        // The middle fills what the ends leave; ends wider than the band leave it empty.
        float middleWidth = Mathf.Max(0f, width - leftWidth - rightWidth);

        _left.x = -width * 0.5f + leftWidth * 0.5f;
        _right.x = width * 0.5f - rightWidth * 0.5f;
        _middle.x = -width * 0.5f + leftWidth + middleWidth * 0.5f;
        _middle.scaleX = middleWidth / _middle.textureRect.width;
    }
}
