// Stand-in for the WTPolygonData Futile extra: the vertices of a polygon (in order, not closed).
using UnityEngine;

public class WTPolygonData
{
    public Vector2[] polygonVertices;

    public WTPolygonData(Vector2[] polygonVertices)
    {
        this.polygonVertices = polygonVertices;
    }
}
