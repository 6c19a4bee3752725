using UnityEngine;

/// <summary>
/// A sprite shaded from a bottom color to a top color, each with its own alpha (multiplied with the
/// node's alpha). The renderer stand-in draws nothing, so the colors are only kept.
/// </summary>
public class FBicolorSprite : FSprite
{
    protected Color _bottomColor = Color.white;
    protected Color _topColor = Color.white;
    protected float _bottomAlpha = 1f;
    protected float _topAlpha = 1f;

    public FBicolorSprite(string elementName) : base(elementName)
    {
    }

    public FBicolorSprite(FAtlasElement element) : base(element)
    {
    }

    public Color bottomColor
    {
        get { return _bottomColor; }
        set { _bottomColor = value; }
    }

    public Color topColor
    {
        get { return _topColor; }
        set { _topColor = value; }
    }

    public float bottomAlpha
    {
        get { return _bottomAlpha; }
        set { _bottomAlpha = value; }
    }

    public float topAlpha
    {
        get { return _topAlpha; }
        set { _topAlpha = value; }
    }
}
