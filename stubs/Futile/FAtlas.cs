// Stand-in for Futile's FAtlas (Futile 2D framework): a named set of elements, read from a
// placeholder data file (one element per line: `name width height`) instead of a texture.
using System;
using System.Collections.Generic;
using System.Globalization;

public class FAtlas
{
    /// <summary>
    /// The path it was loaded from, e.g. "Atlases/menus0".
    /// </summary>
    public readonly string name;

    protected List<FAtlasElement> _elements = new List<FAtlasElement>();

    public FAtlas(string name)
    {
        this.name = name;
    }

    public List<FAtlasElement> elements
    {
        get { return _elements; }
    }

    public FAtlasElement AddElement(string elementName, float width, float height)
    {
        FAtlasElement element = new FAtlasElement(elementName, this, width, height);
        _elements.Add(element);
        return element;
    }

    /// <summary>
    /// Reads the data file text: one element per line, `name width height` (the last two words
    /// are the size in points, the rest is the name); blank lines and lines starting with # are
    /// skipped. Throws FutileException for a line it cannot read.
    /// </summary>
    public void ReadData(string text)
    {
        string[] lines = text.Replace("\r", string.Empty).Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            float width;
            float height;
            if (words.Length < 3
                || !float.TryParse(words[words.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out width)
                || !float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out height))
            {
                throw new FutileException("Atlas " + name + ", line " + (i + 1) + ": expected `name width height`, got `" + line + "`");
            }
            AddElement(string.Join(" ", words, 0, words.Length - 2), width, height);
        }
    }
}
