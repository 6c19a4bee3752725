// Stand-in for Futile's FResolutionLevel (Futile 2D framework): one screen size band of
// FutileParams with its display scale, resource scale and asset suffix.
public class FResolutionLevel
{
    /// <summary>
    /// Largest screen dimension, in pixels, this level is made for.
    /// </summary>
    public float maxLength;
    public float displayScale;
    public float resourceScale;
    public string resourceSuffix;

    public FResolutionLevel(float maxLength, float displayScale, float resourceScale, string resourceSuffix)
    {
        this.maxLength = maxLength;
        this.displayScale = displayScale;
        this.resourceScale = resourceScale;
        this.resourceSuffix = resourceSuffix;
    }
}
