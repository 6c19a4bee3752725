using UnityEngine;

/// <summary>
/// A sprite drawn with a dark copy of itself under it, shifted by an offset (e.g. 4, -4: right and
/// down). The renderer stand-in draws nothing, so the offset is only kept.
/// </summary>
public class FShadowSprite : FSprite
{
    protected Vector2 _shadowOffset;

    public FShadowSprite(string elementName, float shadowOffsetX, float shadowOffsetY) : base(elementName)
    {
        _shadowOffset = new Vector2(shadowOffsetX, shadowOffsetY);
    }
}
