using UnityEngine;

/// <summary>
/// A rectangular speech bubble centred on its origin, with a pointer going from its edge towards a
/// point: a background of backgroundColor, an optional shadow behind it, and a border drawing of
/// the outline (body and pointer) that a style action can dress. Content nodes are added as
/// children, centred. FSpeechBubbleManager makes, places and animates them.
/// </summary>
public class FSpeechBubble : FSizedContainer
{
    /// <summary>
    /// Width of the pointer where it leaves the body (less on a short edge).
    /// </summary>
    protected const float POINTER_BASE_WIDTH = 16f;

    protected FSprite _shadow;
    protected FSprite _bg;
    protected FDrawingSprite _border;
    protected Color _backgroundColor = Color.white;
    protected Vector2 _pointer;
    protected float _pointerMargin;
    protected FNodeFollower _nodeFollower;

    /// <summary>
    /// withShadow: a dark copy of the body is drawn behind it (shadow), at the same place until
    /// moved.
    /// </summary>
    public FSpeechBubble(bool withShadow)
    {
        if(withShadow)
        {
            _shadow = new FSprite("Futile_White");
            _shadow.color = Color.black;
            _shadow.alpha = 0.25f;
            AddChild(_shadow);
        }
        _bg = new FSprite("Futile_White");
        _bg.color = _backgroundColor;
        AddChild(_bg);
        _border = new FDrawingSprite("Futile_White");
        AddChild(_border);
        SetSizeAndPointer(0f, 0f, Vector2.zero, 0f);
    }

    /// <summary>
    /// The shadow behind the body, or null for a bubble made without one.
    /// </summary>
    public FSprite shadow
    {
        get { return _shadow; }
    }

    /// <summary>
    /// The outline drawing: the body's rect with the pointer, as one closed path.
    /// </summary>
    public FDrawingSprite border
    {
        get { return _border; }
    }

    public Color backgroundColor
    {
        get { return _backgroundColor; }
        set
        {
            _backgroundColor = value;
            _bg.color = value;
        }
    }

    /// <summary>
    /// Makes the node move along with a followed node; setting another one (or null) stops the
    /// previous one.
    /// </summary>
    public FNodeFollower nodeFollower
    {
        set
        {
            if(_nodeFollower != null && _nodeFollower != value)
            {
                _nodeFollower.Stop();
            }
            _nodeFollower = value;
        }
    }

    /// <summary>
    /// Sets the body's size and points the pointer at a point (local coordinates), stopping
    /// pointerMargin short of it. A point inside the body (Vector2.zero) gives no pointer.
    /// </summary>
    public void SetSizeAndPointer(float width, float height, Vector2 pointer, float pointerMargin)
    {
        _width = width;
        _height = height;
        _pointer = pointer;
        _pointerMargin = pointerMargin;

        ScaleToBody(_bg);
        if(_shadow != null)
        {
            ScaleToBody(_shadow);
        }
        DrawOutline();
    }

    protected void ScaleToBody(FSprite sprite)
    {
        sprite.scaleX = _width / sprite.textureRect.width;
        sprite.scaleY = _height / sprite.textureRect.height;
    }

    protected void DrawOutline()
    {
        float hw = _width * 0.5f;
        float hh = _height * 0.5f;

        Vector2 tip = _pointer;
        float distance = tip.magnitude;
        if(distance > 0f)
        {
            tip -= tip / distance * Mathf.Min(_pointerMargin, distance);
        }
        bool hasPointer = Mathf.Abs(tip.x) > hw || Mathf.Abs(tip.y) > hh;

        // Edge the pointer leaves from (0 top, 1 right, 2 bottom, 3 left) and where along it.
        int edge = -1;
        float along = 0f;
        if(hasPointer)
        {
            float sx = tip.x != 0f ? hw / Mathf.Abs(tip.x) : float.MaxValue;
            float sy = tip.y != 0f ? hh / Mathf.Abs(tip.y) : float.MaxValue;
            if(sx < sy)
            {
                edge = tip.x > 0f ? 1 : 3;
                along = tip.y * sx;
            }
            else
            {
                edge = tip.y > 0f ? 0 : 2;
                along = tip.x * sy;
            }
        }
        float edgeHalf = (edge == 0 || edge == 2) ? hw : hh;
        float baseHalf = Mathf.Min(POINTER_BASE_WIDTH * 0.5f, edgeHalf);
        along = Mathf.Clamp(along, -edgeHalf + baseHalf, edgeHalf - baseHalf);

        _border.Clear();
        _border.MoveTo(-hw, hh);
        if(edge == 0)
        {
            _border.LineTo(along - baseHalf, hh);
            _border.LineTo(tip.x, tip.y);
            _border.LineTo(along + baseHalf, hh);
        }
        _border.LineTo(hw, hh);
        if(edge == 1)
        {
            _border.LineTo(hw, along + baseHalf);
            _border.LineTo(tip.x, tip.y);
            _border.LineTo(hw, along - baseHalf);
        }
        _border.LineTo(hw, -hh);
        if(edge == 2)
        {
            _border.LineTo(along + baseHalf, -hh);
            _border.LineTo(tip.x, tip.y);
            _border.LineTo(along - baseHalf, -hh);
        }
        _border.LineTo(-hw, -hh);
        if(edge == 3)
        {
            _border.LineTo(-hw, along - baseHalf);
            _border.LineTo(tip.x, tip.y);
            _border.LineTo(-hw, along + baseHalf);
        }
        _border.Loop();
    }

    /// <summary>
    /// Ends the bubble after its fade out: stops the follower and removes the bubble, and the
    /// wrapper the follower moved when the bubble sits in one.
    /// </summary>
    internal void Dismiss()
    {
        FContainer wrapper = null;
        if(_nodeFollower != null)
        {
            if(_nodeFollower.follower != this && _nodeFollower.follower == container)
            {
                wrapper = container;
            }
            _nodeFollower.Stop();
            _nodeFollower = null;
        }
        RemoveFromContainer();
        if(wrapper != null)
        {
            wrapper.RemoveFromContainer();
        }
    }
}
