// Renderer stand-in (see FLightSourceShadow): a shadow caster that is only kept, never drawn.
using UnityEngine;

/// <summary>
/// A disc that casts a shadow in an FLightSourceShadow layer: x and y are its centre in that layer's
/// space, radius its size. It registers itself with the layer when made; Remove takes it out.
/// </summary>
public class CircleShadowSource
{
    protected FLightSourceShadow _lightSourceShadow;

    public float x;
    public float y;
    public float radius;

    public CircleShadowSource(FLightSourceShadow lightSourceShadow, float radius)
    {
        _lightSourceShadow = lightSourceShadow;
        this.radius = radius;
        if (_lightSourceShadow != null)
        {
            _lightSourceShadow.AddSource(this);
        }
    }

    public void Remove()
    {
        if (_lightSourceShadow != null)
        {
            _lightSourceShadow.RemoveSource(this);
        }
    }
}
