// Stand-in for Futile's FRepeatSprite extra (Futile 2D framework): an element tiled over a width
// and height, its texture offset by scrollX and scrollY (in points).
using UnityEngine;

public class FRepeatSprite : FSprite
{
    protected float _width;
    protected float _height;
    protected float _scrollX = 0f;

    public FRepeatSprite(string elementName, float width, float height) : base(elementName)
    {
        _width = width;
        _height = height;
        UpdateLocalVertices();
    }

    /// <summary>
    /// The texture rect takes this sprite's width and height.
    /// </summary>
    protected override void UpdateLocalVertices()
    {
        _textureRect = new Rect(-_anchorX * _width, -_anchorY * _height, _width, _height);
    }

    /// <summary>
    /// The covered size in points (not scaled).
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

    public float scrollX
    {
        get { return _scrollX; }
        set { _scrollX = value; }
    }
}
