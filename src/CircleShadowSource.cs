// Renderer stand-in (see FLightSourceShadow): a shadow caster that is only kept, never drawn.

/// <summary>
/// A disc that casts a shadow in an FLightSourceShadow layer: x and y are its centre in that layer's
/// space, radius its size. Remove takes it out of the layer.
/// </summary>
public class CircleShadowSource
{
    public float x;
    public float y;
    public float radius;

    public CircleShadowSource(FLightSourceShadow lightSourceShadow, float radius)
    {
        this.radius = radius;
    }

    public void Remove()
    {
    }
}
