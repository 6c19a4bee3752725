// Stand-in for Futile's FLabel (Futile 2D framework): a node showing text in a loaded font. Fonts
// have fixed metrics (FFont), so the text has a size: each character FFont.CHAR_WIDTH wide plus
// the kerning offset between characters, each line FFont.LINE_HEIGHT high plus the line height
// offset between lines. Lines are split on '\n'.
using System;
using UnityEngine;

public class FLabel : FNode
{
    protected FFont _font;
    protected string _text;
    protected FTextParams _textParams;
    protected Color _color = Color.white;
    protected float _anchorX = 0.5f;
    protected float _anchorY = 0.5f;
    protected Rect _textRect;

    public FLabel(string fontName, string text) : this(fontName, text, new FTextParams())
    {
    }

    /// <summary>
    /// Throws FutileException for a font never loaded.
    /// </summary>
    public FLabel(string fontName, string text, FTextParams textParams)
    {
        _font = Futile.atlasManager.GetFontWithName(fontName);
        _textParams = textParams ?? new FTextParams();
        _text = text ?? string.Empty;
        UpdateTextRect();
    }

    public string text
    {
        get { return _text; }
        set
        {
            string newText = value ?? string.Empty;
            if (newText == _text) return;
            _text = newText;
            UpdateTextRect();
        }
    }

    public virtual Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    /// <summary>
    /// The text's rectangle in local space (before this node's scale), placed by the anchor. Empty
    /// text gives a zero size.
    /// </summary>
    public Rect textRect
    {
        get { return _textRect; }
    }

    protected void UpdateTextRect()
    {
        float width = 0f;
        float height = 0f;
        if (_text.Length > 0)
        {
            string[] lines = _text.Replace("\r", string.Empty).Split('\n');
            foreach (string line in lines)
            {
                int count = line.Length;
                if (count == 0) continue;
                float lineWidth = count * _font.charWidth + (count - 1) * _textParams.kerningOffset;
                width = Math.Max(width, lineWidth);
            }
            height = lines.Length * _font.lineHeight + (lines.Length - 1) * _textParams.lineHeightOffset;
            height = Math.Max(0f, height);
        }
        _textRect = new Rect(-_anchorX * width, -_anchorY * height, width, height);
    }
}
