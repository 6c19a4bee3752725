using UnityEngine;

/// <summary>
/// Wraps a content node in a sliced background: the background is the content's size plus the
/// margin on every side, both centred on the origin, and that is this container's size.
/// UpdateLayout fits it again after the content changed size.
/// </summary>
public class FSliceContainer : FSizedContainer
{
    protected FNode _content;
    protected FSliceSprite _bg;
    protected float _margin;

    public FSliceContainer(FNode content, string bgElementName, float margin)
    {
        _content = content;
        _margin = margin;
        Vector2 size = ComputeSize();
        _bg = new FSliceSprite(bgElementName, size.x, size.y, margin, margin, margin, margin);
        AddChild(_bg);
        AddChild(_content);
        UpdateLayout();
    }

    public FNode content
    {
        get { return _content; }
    }

    protected Vector2 ComputeSize()
    {
        Vector2 size = SizedContainerUtils.SizeOf(_content);
        return new Vector2(size.x * _content.scaleX + _margin * 2f, size.y * _content.scaleY + _margin * 2f);
    }

    /// <summary>
    /// Sizes the background and this container from the content's current size.
    /// </summary>
    public void UpdateLayout()
    {
        Vector2 size = ComputeSize();
        _width = size.x;
        _height = size.y;
        _bg.width = _width;
        _bg.height = _height;
        _content.SetPosition(Vector2.zero);
    }
}
