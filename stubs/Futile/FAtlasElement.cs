// Stand-in for Futile's FAtlasElement (Futile 2D framework): a named image of an atlas. There are
// no images here: an element is a name and a size in points.
using UnityEngine;

public class FAtlasElement
{
    public string name;
    public FAtlas atlas;

    /// <summary>
    /// Size in points.
    /// </summary>
    public Vector2 sourceSize;

    public FAtlasElement(string name, FAtlas atlas, float width, float height)
    {
        this.name = name;
        this.atlas = atlas;
        sourceSize = new Vector2(width, height);
    }
}
