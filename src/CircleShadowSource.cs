// Renderer stand-in (see FLightSourceShadow): a shadow caster that is only kept, never drawn.

/// <summary>
/// A disc that casts a shadow in an FLightSourceShadow layer: x and y are its centre in that layer's
/// space, radius its size. Nothing is drawn, so the layer keeps nothing and Remove has nothing to undo.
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
