// Stand-in for Futile's FNode (Futile 2D framework): the base of every node in the display tree,
// with position, scale, rotation (degrees, clockwise), alpha and visibility, conversion between
// local and global (stage) coordinates, stage add/remove notifications and single-touch sign-up.
using System;
using UnityEngine;

public class FNode
{
    protected float _x = 0f;
    protected float _y = 0f;
    protected float _scaleX = 1f;
    protected float _scaleY = 1f;
    protected float _rotation = 0f;
    protected float _alpha = 1f;
    protected bool _isVisible = true;
    protected bool _isOnStage = false;
    protected FContainer _container = null;
    protected bool _isSingleTouchEnabled = false;

    /// <summary>
    /// Free slot for the user's own data.
    /// </summary>
    public object data = null;

    public FNode()
    {
    }

    public float x
    {
        get { return _x; }
        set { _x = value; }
    }

    public float y
    {
        get { return _y; }
        set { _y = value; }
    }

    public float scaleX
    {
        get { return _scaleX; }
        set { _scaleX = value; }
    }

    public float scaleY
    {
        get { return _scaleY; }
        set { _scaleY = value; }
    }

    /// <summary>
    /// Reads scaleX; writing sets both scaleX and scaleY.
    /// </summary>
    public float scale
    {
        get { return _scaleX; }
        set { _scaleX = value; _scaleY = value; }
    }

    /// <summary>
    /// Degrees, clockwise on screen.
    /// </summary>
    public float rotation
    {
        get { return _rotation; }
        set { _rotation = value; }
    }

    /// <summary>
    /// Kept between 0 and 1.
    /// </summary>
    public float alpha
    {
        get { return _alpha; }
        set { _alpha = Math.Max(0f, Math.Min(1f, value)); }
    }

    /// <summary>
    /// This node's alpha times the alphas of all its containers.
    /// </summary>
    public float concatenatedAlpha
    {
        get { return _container == null ? _alpha : _alpha * _container.concatenatedAlpha; }
    }

    public bool isVisible
    {
        get { return _isVisible; }
        set { _isVisible = value; }
    }

    public FContainer container
    {
        get { return _container; }
    }

    public bool isOnStage
    {
        get { return _isOnStage; }
    }

    public void SetPosition(Vector2 position)
    {
        _x = position.x;
        _y = position.y;
    }

    public Vector2 GetPosition()
    {
        return new Vector2(_x, _y);
    }

    /// <summary>
    /// True when this node and every container above it are visible.
    /// </summary>
    public bool IsAncestryVisible()
    {
        FNode node = this;
        while (node != null)
        {
            if (!node._isVisible) return false;
            node = node._container;
        }
        return true;
    }

    /// <summary>
    /// From this node's space to its container's space: scale, then clockwise rotation, then
    /// translation.
    /// </summary>
    public Vector2 LocalToParent(Vector2 p)
    {
        float sx = p.x * _scaleX;
        float sy = p.y * _scaleY;
        double rad = _rotation * Math.PI / 180.0;
        float cos = (float)Math.Cos(rad);
        float sin = (float)Math.Sin(rad);
        return new Vector2(_x + sx * cos + sy * sin, _y - sx * sin + sy * cos);
    }

    /// <summary>
    /// From the container's space to this node's space (inverse of LocalToParent). A zero scale
    /// gives 0 on that axis.
    /// </summary>
    public Vector2 ParentToLocal(Vector2 p)
    {
        float dx = p.x - _x;
        float dy = p.y - _y;
        double rad = _rotation * Math.PI / 180.0;
        float cos = (float)Math.Cos(rad);
        float sin = (float)Math.Sin(rad);
        float rx = dx * cos - dy * sin;
        float ry = dx * sin + dy * cos;
        return new Vector2(_scaleX == 0f ? 0f : rx / _scaleX, _scaleY == 0f ? 0f : ry / _scaleY);
    }

    /// <summary>
    /// Converts a point of this node's space to global space, through every container up to and
    /// including the stage (the space of FTouch.position).
    /// </summary>
    public Vector2 LocalToGlobal(Vector2 localPoint)
    {
        Vector2 p = localPoint;
        FNode node = this;
        while (node != null)
        {
            p = node.LocalToParent(p);
            node = node._container;
        }
        return p;
    }

    /// <summary>
    /// Converts a global point (the space of FTouch.position) to this node's space.
    /// </summary>
    public Vector2 GlobalToLocal(Vector2 globalPoint)
    {
        if (_container == null) return ParentToLocal(globalPoint);
        return ParentToLocal(_container.GlobalToLocal(globalPoint));
    }

    public Vector2 GetLocalTouchPosition(FTouch touch)
    {
        return GlobalToLocal(touch.position);
    }

    public void RemoveFromContainer()
    {
        if (_container != null) _container.RemoveChild(this);
    }

    /// <summary>
    /// Draws this node above its siblings.
    /// </summary>
    public void MoveToFront()
    {
        if (_container != null) _container.MoveChildToIndex(this, _container.GetChildCount() - 1);
    }

    /// <summary>
    /// Draws this node below its siblings.
    /// </summary>
    public void MoveToBack()
    {
        if (_container != null) _container.MoveChildToIndex(this, 0);
    }

    /// <summary>
    /// Makes this node (which must implement FSingleTouchableInterface) a single-touch target
    /// while it is on the stage.
    /// </summary>
    public void EnableSingleTouch()
    {
        if (_isSingleTouchEnabled) return;
        _isSingleTouchEnabled = true;
        if (_isOnStage) RegisterSingleTouch();
    }

    /// <summary>
    /// Called by the container. Not called again on a node already on the stage.
    /// </summary>
    public virtual void HandleAddedToStage()
    {
        _isOnStage = true;
        if (_isSingleTouchEnabled) RegisterSingleTouch();
    }

    public virtual void HandleRemovedFromStage()
    {
        _isOnStage = false;
        if (_isSingleTouchEnabled) UnregisterSingleTouch();
    }

    /// <summary>
    /// Only the container calls this, when the node enters or leaves it.
    /// </summary>
    internal void SetContainer(FContainer newContainer)
    {
        _container = newContainer;
    }

    private void RegisterSingleTouch()
    {
        FSingleTouchableInterface target = this as FSingleTouchableInterface;
        if (target != null && Futile.touchManager != null) Futile.touchManager.AddSingleTouchTarget(target);
    }

    private void UnregisterSingleTouch()
    {
        FSingleTouchableInterface target = this as FSingleTouchableInterface;
        if (target != null && Futile.touchManager != null) Futile.touchManager.RemoveSingleTouchTarget(target);
    }
}
