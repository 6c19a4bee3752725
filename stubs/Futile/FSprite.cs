// Stand-in for Futile's FSprite (Futile 2D framework): a node showing one atlas element, with a
// colour, a shader and an anchor (0.5,0.5 puts the element's centre on the node's position).
using UnityEngine;

public class FSprite : FNode
{
    protected FAtlasElement _element;
    protected Color _color = Color.white;
    protected FShader _shader = FShader.Basic;
    protected float _anchorX = 0.5f;
    protected float _anchorY = 0.5f;

    /// <summary>
    /// The shown rectangle in local space, recomputed by UpdateLocalVertices.
    /// </summary>
    protected Rect _textureRect;

    /// <summary>
    /// Throws FutileException for an element name no loaded atlas holds.
    /// </summary>
    public FSprite(string elementName) : this(Futile.atlasManager.GetElementWithName(elementName))
    {
    }

    public FSprite(FAtlasElement element)
    {
        _element = element;
        UpdateLocalVertices();
    }

    public virtual FAtlasElement element
    {
        get { return _element; }
        set { _element = value; UpdateLocalVertices(); }
    }

    public void SetElementByName(string elementName)
    {
        element = Futile.atlasManager.GetElementWithName(elementName);
    }

    public virtual Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public virtual FShader shader
    {
        get { return _shader; }
        set { _shader = value; }
    }

    public float anchorX
    {
        get { return _anchorX; }
        set { _anchorX = value; UpdateLocalVertices(); }
    }

    public float anchorY
    {
        get { return _anchorY; }
        set { _anchorY = value; UpdateLocalVertices(); }
    }

    /// <summary>
    /// Recomputes _textureRect: the element's size placed by the anchor. Called after the element
    /// or the anchor changes (and from the constructor); subclasses override it to show another
    /// size.
    /// </summary>
    protected virtual void UpdateLocalVertices()
    {
        Vector2 size = _element != null ? _element.sourceSize : Vector2.zero;
        _textureRect = new Rect(-_anchorX * size.x, -_anchorY * size.y, size.x, size.y);
    }

    /// <summary>
    /// The shown rectangle in local space (before this node's scale), placed by the anchor.
    /// </summary>
    public virtual Rect textureRect
    {
        get { return _textureRect; }
    }

    /// <summary>
    /// Shown width (scaleX times the texture width); writing changes scaleX.
    /// </summary>
    public virtual float width
    {
        get { return _scaleX * textureRect.width; }
        set { float w = textureRect.width; if (w != 0f) _scaleX = value / w; }
    }

    /// <summary>
    /// Shown height (scaleY times the texture height); writing changes scaleY.
    /// </summary>
    public virtual float height
    {
        get { return _scaleY * textureRect.height; }
        set { float h = textureRect.height; if (h != 0f) _scaleY = value / h; }
    }
}
