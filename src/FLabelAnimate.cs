using System;

/// <summary>
/// Label that shows its text up to a character index (endVisibleCharIdx), for a typing effect
/// tweened with intProp("endVisibleCharIdx", text.Length). text is the whole text; the label
/// shows only the characters before the index.
/// </summary>
public class FLabelAnimate : FLabel
{
    protected string _fullText;
    protected int _endVisibleCharIdx;

    /// <summary>
    /// visible: whether the whole text shows at first; when false nothing shows until
    /// endVisibleCharIdx grows.
    /// </summary>
    public FLabelAnimate(string fontName, string text, bool visible, FTextParams textParams) :
    base(fontName, string.Empty, textParams)
    {
        _fullText = text == null ? string.Empty : text;
        _endVisibleCharIdx = visible ? _fullText.Length : 0;
        UpdateVisibleText();
    }

    public new string text
    {
        get { return _fullText; }
    }

    /// <summary>
    /// Characters from this index on are hidden.
    /// </summary>
    public int endVisibleCharIdx
    {
        get { return _endVisibleCharIdx; }
        set
        {
            _endVisibleCharIdx = value;
            UpdateVisibleText();
        }
    }

    protected void UpdateVisibleText()
    {
        int count = Math.Max(0, Math.Min(_endVisibleCharIdx, _fullText.Length));
        base.text = _fullText.Substring(0, count);
    }
}
