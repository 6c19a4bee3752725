// Stand-in for Futile's FTextParams (Futile 2D framework): spacing tweaks for an FLabel, in points.
public class FTextParams
{
    /// <summary>
    /// Added between two characters of a line.
    /// </summary>
    public float kerningOffset = 0f;

    /// <summary>
    /// Added between two lines.
    /// </summary>
    public float lineHeightOffset = 0f;

    public FTextParams()
    {
    }
}
