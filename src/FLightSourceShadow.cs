// Renderer stand-in: the game draws nothing, so this node only keeps its light source and shadow
// color; no shadow is drawn.
using UnityEngine;

/// <summary>
/// A layer of shadows cast by a point light over a width x height area centred on the node: each
/// CircleShadowSource made for it casts a shadow away from lightSource (in the layer's space), in
/// shadowColor, faded by the node's alpha.
/// </summary>
public class FLightSourceShadow : FContainer
{
    public Vector2 lightSource;
    public Color shadowColor = Color.black;

    public FLightSourceShadow(float width, float height)
    {
    }

    public void SetSize(float width, float height)
    {
    }
}
