using UnityEngine;

/// <summary>
/// A square tile sprite of a given size (whatever its element's size) with eight optional borders:
/// the four sides and the four corners, shown where the tile does not join a matching neighbour.
/// It can come from a Pooling.Pool (NewPooledFMatchSprite) and go back to it with Release.
/// The renderer stand-in draws nothing, so the borders are only kept.
/// </summary>
public class FMatchSprite : FSprite
{
    /// <summary>Size of the sprites a pool makes.</summary>
    protected const float POOLED_SIZE = 64f;

    protected float _size;
    protected bool _borderTop;
    protected bool _borderRight;
    protected bool _borderBottom;
    protected bool _borderLeft;
    protected bool _cornerTopLeft;
    protected bool _cornerTopRight;
    protected bool _cornerBottomRight;
    protected bool _cornerBottomLeft;
    protected Pooling.Pool<FMatchSprite> _pool;

    public FMatchSprite(string elementName, float size,
        bool borderTop, bool borderRight, bool borderBottom, bool borderLeft,
        bool cornerTopLeft, bool cornerTopRight, bool cornerBottomRight, bool cornerBottomLeft)
        : base(Futile.atlasManager.GetElementWithName(elementName))
    {
        _size = size;
        UpdateLocalVertices();
        SetBorders(borderTop, borderRight, borderBottom, borderLeft, cornerTopLeft, cornerTopRight, cornerBottomRight, cornerBottomLeft);
    }

    /// <summary>Factory of Pooling.Pool&lt;FMatchSprite&gt;: a borderless white sprite that knows its pool.</summary>
    public static FMatchSprite NewPooledFMatchSprite(Pooling.Pool<FMatchSprite> pool)
    {
        FMatchSprite sprite = new FMatchSprite("Futile_White", POOLED_SIZE, false, false, false, false, false, false, false, false);
        sprite._pool = pool;
        return sprite;
    }

    public void SetBorders(bool borderTop, bool borderRight, bool borderBottom, bool borderLeft,
        bool cornerTopLeft, bool cornerTopRight, bool cornerBottomRight, bool cornerBottomLeft)
    {
        _borderTop = borderTop;
        _borderRight = borderRight;
        _borderBottom = borderBottom;
        _borderLeft = borderLeft;
        _cornerTopLeft = cornerTopLeft;
        _cornerTopRight = cornerTopRight;
        _cornerBottomRight = cornerBottomRight;
        _cornerBottomLeft = cornerBottomLeft;
    }

    /// <summary>Gives the sprite back to the pool it came from; nothing for a sprite made with new.</summary>
    public void Release()
    {
        if (_pool != null)
        {
            _pool.Release(this);
        }
    }

    /// <summary>The shown square is size x size, placed by the anchor.</summary>
    protected override void UpdateLocalVertices()
    {
        _textureRect = new Rect(-_anchorX * _size, -_anchorY * _size, _size, _size);
    }
}
