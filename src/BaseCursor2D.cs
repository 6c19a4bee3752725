using UnityEngine;

/// <summary>
/// A saved 2D placement of a node (position and scale) that can be read from a node, copied from
/// another cursor and put back on a node. Subclasses add the values they need (see
/// CharacterCursor2D, SpriteCursor2D).
/// </summary>
public class BaseCursor2D
{
    public float x;
    public float y;
    public float scaleX = 1f;
    public float scaleY = 1f;

    public BaseCursor2D() {}

    public virtual void SetValuesFromCursor(BaseCursor2D cursor)
    {
        x = cursor.x;
        y = cursor.y;
        scaleX = cursor.scaleX;
        scaleY = cursor.scaleY;
    }

    public virtual void SetValuesFromNode(FNode node)
    {
        x = node.x;
        y = node.y;
        scaleX = node.scaleX;
        scaleY = node.scaleY;
    }

    public virtual void SetOnNode(FNode node)
    {
        node.x = x;
        node.y = y;
        node.scaleX = scaleX;
        node.scaleY = scaleY;
    }
}
