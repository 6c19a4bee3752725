using UnityEngine;

/// <summary>
/// A cursor for sprites: position and scale (BaseCursor2D) plus rotation, alpha, color and the
/// element shown, so a copy sprite can take the exact look of the sprite at that moment.
/// </summary>
public class SpriteCursor2D : BaseCursor2D
{
    public float rotation;
    public float alpha = 1f;
    public Color color = Color.white;
    /// <summary>Null when the node read was not an FSprite; SetOnNode then leaves the element alone.</summary>
    public FAtlasElement element;

    public SpriteCursor2D() {}

    public override void SetValuesFromCursor(BaseCursor2D cursor)
    {
        base.SetValuesFromCursor(cursor);

        SpriteCursor2D spriteCursor = cursor as SpriteCursor2D;
        if (spriteCursor != null)
        {
            rotation = spriteCursor.rotation;
            alpha = spriteCursor.alpha;
            color = spriteCursor.color;
            element = spriteCursor.element;
        }
    }

    public override void SetValuesFromNode(FNode node)
    {
        base.SetValuesFromNode(node);

        rotation = node.rotation;
        alpha = node.alpha;
        FSprite sprite = node as FSprite;
        if (sprite != null)
        {
            color = sprite.color;
            element = sprite.element;
        }
    }

    public override void SetOnNode(FNode node)
    {
        base.SetOnNode(node);

        node.rotation = rotation;
        node.alpha = alpha;
        FSprite sprite = node as FSprite;
        if (sprite != null)
        {
            sprite.color = color;
            if (element != null && sprite.element != element)
            {
                sprite.element = element;
            }
        }
    }
}
