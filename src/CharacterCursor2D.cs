/*
 * Extends the base cursor with rotation, alpha and a color, and copies them between cursors and to
 * and from nodes. For a container node the color is read from and written to its first child,
 * which is cast to FSprite.
 */
using UnityEngine;

public class CharacterCursor2D : BaseCursor2D
{
    public float rotation;
    public float alpha;
    public Color color;

    public CharacterCursor2D() {}

    public override void SetValuesFromCursor(BaseCursor2D cursor)
    {
        base.SetValuesFromCursor(cursor);

        // The extra fields are copied only when the source is also a CharacterCursor2D; for any
        // other cursor only the base values change.
        CharacterCursor2D characterCursor = cursor as CharacterCursor2D;
        if (characterCursor != null)
        {
            rotation = characterCursor.rotation;
            alpha = characterCursor.alpha;
            color = characterCursor.color;
        }
    }

    public override void SetValuesFromNode(FNode node)
    {
        base.SetValuesFromNode(node);

        rotation = node.rotation;
        alpha = node.alpha;
        FContainer container = node as FContainer;
        if (container != null)
        {
            color = (container.GetChildAt(0) as FSprite).color;
        }
    }
	
    public override void SetOnNode(FNode node)
    {
        base.SetOnNode(node);

        node.rotation = rotation;
        node.alpha = alpha;
        FContainer container = node as FContainer;
        if (container != null)
        {
            (container.GetChildAt(0) as FSprite).color = color;
        }
    }
}
