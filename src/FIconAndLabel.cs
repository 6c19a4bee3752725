using UnityEngine;

/// <summary>
/// An icon followed by a label on one line, centred on the origin. The icon's scale is multiplied
/// by iconScale (an icon at scale 0 stays hidden), the label gets labelScale, and the gap between
/// them is spacing times the label's scaled line height (none when either takes no room). When the line is wider than maxWidth it
/// is shrunk to fit. width, height and textRect give the resulting size, as a label's textRect.
/// </summary>
public class FIconAndLabel : FSizedContainer
{
    protected FContainer _content;
    protected FSprite _icon;
    protected FLabel _label;
    protected float _spacing;
    protected float _maxWidth;

    public FIconAndLabel(FSprite icon, float iconScale, FLabel label, float labelScale, float spacing, float maxWidth)
    {
        _icon = icon;
        _label = label;
        _spacing = spacing;
        _maxWidth = maxWidth;

        _icon.scale *= iconScale;
        _label.scale = labelScale;

        _content = new FContainer();
        AddChild(_content);
        _content.AddChild(_icon);
        _content.AddChild(_label);

        UpdateLayout();
    }

    public string text
    {
        set
        {
            _label.text = value;
            UpdateLayout();
        }
    }

    /// <summary>
    /// The rect taken by the icon and the label, centred on the origin, in local coordinates.
    /// </summary>
    public Rect textRect
    {
        get { return new Rect(-_width * 0.5f, -_height * 0.5f, _width, _height); }
    }

    protected void UpdateLayout()
    {
        float iconWidth = _icon.textureRect.width * Mathf.Abs(_icon.scaleX);
        float iconHeight = _icon.textureRect.height * Mathf.Abs(_icon.scaleY);
        float labelWidth = _label.textRect.width * Mathf.Abs(_label.scaleX);
        float labelHeight = _label.textRect.height * Mathf.Abs(_label.scaleY);
        // No gap beside an icon or a label that takes no room (an icon at scale 0).
        float gap = (iconWidth > 0f && labelWidth > 0f) ? _spacing * labelHeight : 0f;

        float lineWidth = iconWidth + gap + labelWidth;
        float lineHeight = Mathf.Max(iconHeight, labelHeight);

        _icon.x = -lineWidth * 0.5f + iconWidth * 0.5f;
        _icon.y = 0f;
        _label.x = lineWidth * 0.5f - labelWidth * 0.5f;
        _label.y = 0f;

        float fit = 1f;
        if(_maxWidth > 0f && lineWidth > _maxWidth)
        {
            fit = _maxWidth / lineWidth;
        }
        _content.scale = fit;

        _width = lineWidth * fit;
        _height = lineHeight * fit;
    }
}
