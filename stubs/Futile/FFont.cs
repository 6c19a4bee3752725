// Stand-in for Futile's FFont (Futile 2D framework): a font registered by name. No font file is
// read: every character has the same fixed size, so labels still have a size.
public class FFont
{
    /// <summary>
    /// Line height in points, the same for every font.
    /// </summary>
    public const float LINE_HEIGHT = 24f;

    /// <summary>
    /// Advance of every character, in points (half the line height).
    /// </summary>
    public const float CHAR_WIDTH = LINE_HEIGHT * 0.5f;

    public float lineHeight
    {
        get { return LINE_HEIGHT; }
    }

    public float charWidth
    {
        get { return CHAR_WIDTH; }
    }
}
