// Renderer stand-in: the game draws nothing, so this node only keeps its size, light source, shadow
// color and the shadow casters registered with it; no shadow is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A layer of shadows cast by a point light over a width x height area centred on the node: each
/// CircleShadowSource registered with it casts a shadow away from lightSource (in the layer's space),
/// in shadowColor, faded by the node's alpha.
/// </summary>
public class FLightSourceShadow : FContainer
{
    protected float _width;
    protected float _height;
    protected List<CircleShadowSource> _sources = new List<CircleShadowSource>();

    public Vector2 lightSource;
    public Color shadowColor = Color.black;

    public FLightSourceShadow(float width, float height)
    {
        SetSize(width, height);
    }

    public void SetSize(float width, float height)
    {
        _width = width;
        _height = height;
    }

    internal void AddSource(CircleShadowSource source)
    {
        if (!_sources.Contains(source))
        {
            _sources.Add(source);
        }
    }

    internal void RemoveSource(CircleShadowSource source)
    {
        _sources.Remove(source);
    }
}
