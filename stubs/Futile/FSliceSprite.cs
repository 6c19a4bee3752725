// Stand-in for Futile's FSliceSprite (Futile 2D framework): a nine-slice sprite stretched to any
// width and height while its insets (borders, in points) keep their size.
using UnityEngine;

public class FSliceSprite : FSprite
{
    protected float _width;
    protected float _height;
    protected float _insetTop;
    protected float _insetRight;
    protected float _insetBottom;
    protected float _insetLeft;

    public FSliceSprite(string elementName, float width, float height, float insetTop, float insetRight, float insetBottom, float insetLeft)
        : this(Futile.atlasManager.GetElementWithName(elementName), width, height, insetTop, insetRight, insetBottom, insetLeft)
    {
    }

    public FSliceSprite(FAtlasElement element, float width, float height, float insetTop, float insetRight, float insetBottom, float insetLeft)
        : base(element)
    {
        _width = width;
        _height = height;
        UpdateLocalVertices();
        _insetTop = insetTop;
        _insetRight = insetRight;
        _insetBottom = insetBottom;
        _insetLeft = insetLeft;
    }

    /// <summary>
    /// Smallest width that still shows both side insets whole.
    /// </summary>
    public float minWidth
    {
        get { return _insetLeft + _insetRight; }
    }

    /// <summary>
    /// Smallest height that still shows both top and bottom insets whole.
    /// </summary>
    public float minHeight
    {
        get { return _insetTop + _insetBottom; }
    }

    /// <summary>
    /// The texture rect takes this sprite's width and height.
    /// </summary>
    protected override void UpdateLocalVertices()
    {
        _textureRect = new Rect(-_anchorX * _width, -_anchorY * _height, _width, _height);
    }

    /// <summary>
    /// The sliced size in points (not scaled).
    /// </summary>
    public override float width
    {
        get { return _width; }
        set { _width = value; UpdateLocalVertices(); }
    }

    public override float height
    {
        get { return _height; }
        set { _height = value; UpdateLocalVertices(); }
    }
}
