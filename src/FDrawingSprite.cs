using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How two segments of an FDrawingSprite line meet.
/// </summary>
public enum FTDrawingJointStyle
{
    MITER,
    RoundJoints
}

/// <summary>
/// Sprite that draws lines: a line style (thickness, colour, joints, borders pushed on either side)
/// and paths made of MoveTo, LineTo, then Flush (an open path) or Loop (a closed one). Nothing is
/// rendered here; the paths and their style are kept.
/// </summary>
public class FDrawingSprite : FSprite
{
    protected enum BorderSide
    {
        Both,
        Top,
        Bottom
    }

    protected struct Border
    {
        public float thickness;
        public Color color;
        public BorderSide side;
        public bool gradient;
    }

    protected float _lineThickness = 1f;
    protected Color _lineColor = Color.white;
    protected FTDrawingJointStyle _jointStyle = FTDrawingJointStyle.MITER;
    protected List<Border> _borders = new List<Border>();

    protected List<Vector2> _currentPath = new List<Vector2>();
    protected List<Vector2[]> _paths = new List<Vector2[]>();
    protected List<bool> _pathsClosed = new List<bool>();

    public FDrawingSprite(string elementName) : base(elementName)
    {
    }

    public void SetLineThickness(float thickness)
    {
        _lineThickness = thickness;
    }

    public void SetLineColor(Color color)
    {
        _lineColor = color;
    }

    public void SetLineJointStyle(FTDrawingJointStyle style)
    {
        _jointStyle = style;
    }

    /// <summary>
    /// Adds a border of that thickness and colour on both sides of the line, outside the borders
    /// pushed before. gradient: the border fades from the line's side to its outer colour.
    /// </summary>
    public void PushBorder(float thickness, Color color, bool gradient = true)
    {
        PushBorder(thickness, color, BorderSide.Both, gradient);
    }

    /// <summary>
    /// Adds a border on the top (left-hand) side of the line only.
    /// </summary>
    public void PushTopBorder(float thickness, Color color, bool gradient = true)
    {
        PushBorder(thickness, color, BorderSide.Top, gradient);
    }

    /// <summary>
    /// Adds a border on the bottom (right-hand) side of the line only.
    /// </summary>
    public void PushBottomBorder(float thickness, Color color, bool gradient = true)
    {
        PushBorder(thickness, color, BorderSide.Bottom, gradient);
    }

    protected void PushBorder(float thickness, Color color, BorderSide side, bool gradient)
    {
        Border border = new Border();
        border.thickness = thickness;
        border.color = color;
        border.side = side;
        border.gradient = gradient;
        _borders.Add(border);
    }

    /// <summary>
    /// Starts a new path at (x, y); a path under way is ended open.
    /// </summary>
    public void MoveTo(float x, float y)
    {
        EndPath(false);
        _currentPath.Add(new Vector2(x, y));
    }

    /// <summary>
    /// Adds a segment to (x, y) to the path under way (from the origin when none was started).
    /// </summary>
    public void LineTo(float x, float y)
    {
        if(_currentPath.Count == 0)
        {
            _currentPath.Add(Vector2.zero);
        }
        _currentPath.Add(new Vector2(x, y));
    }

    /// <summary>
    /// Ends the path under way, open.
    /// </summary>
    public void Flush()
    {
        EndPath(false);
    }

    /// <summary>
    /// Ends the path under way, closed back to its first point.
    /// </summary>
    public void Loop()
    {
        EndPath(true);
    }

    /// <summary>
    /// Forgets every path; the line style stays.
    /// </summary>
    public void Clear()
    {
        _currentPath.Clear();
        _paths.Clear();
        _pathsClosed.Clear();
    }

    protected void EndPath(bool closed)
    {
        if(_currentPath.Count > 1)
        {
            _paths.Add(_currentPath.ToArray());
            _pathsClosed.Add(closed);
        }
        _currentPath.Clear();
    }
}
