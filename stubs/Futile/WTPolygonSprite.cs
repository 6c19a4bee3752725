// Stand-in for the WTPolygonSprite Futile extra: a sprite filling a polygon with its colour (white
// element). Its texture rect is the polygon's bounding box.
using System;
using UnityEngine;

public class WTPolygonSprite : FSprite
{
    protected WTPolygonData _polygonData;

    public WTPolygonSprite(WTPolygonData polygonData) : base(FAtlasManager.WHITE_ELEMENT_NAME)
    {
        _polygonData = polygonData;
        UpdateLocalVertices();
    }

    public WTPolygonData polygonData
    {
        get { return _polygonData; }
    }

    /// <summary>
    /// The vertices as the container sees them: scaled, rotated (clockwise, degrees) and moved by
    /// this sprite's transform.
    /// </summary>
    public WTPolygonData GetAdjustedPolygonData()
    {
        Vector2[] vertices = _polygonData.polygonVertices;
        Vector2[] adjusted = new Vector2[vertices.Length];
        for (int i = 0; i < vertices.Length; i++)
        {
            adjusted[i] = LocalToParent(vertices[i]);
        }
        return new WTPolygonData(adjusted);
    }

    /// <summary>
    /// The texture rect is the polygon's bounding box (the anchor plays no part).
    /// </summary>
    protected override void UpdateLocalVertices()
    {
        Vector2[] vertices = _polygonData != null ? _polygonData.polygonVertices : null;
        if (vertices == null || vertices.Length == 0)
        {
            _textureRect = new Rect(0f, 0f, 0f, 0f);
            return;
        }
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (Vector2 v in vertices)
        {
            minX = Math.Min(minX, v.x);
            minY = Math.Min(minY, v.y);
            maxX = Math.Max(maxX, v.x);
            maxY = Math.Max(maxY, v.y);
        }
        _textureRect = new Rect(minX, minY, maxX - minX, maxY - minY);
    }
}
