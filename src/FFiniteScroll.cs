using System.Collections.Generic;
using UnityEngine;

// Class that does horizontal scrolling on a finite amount of positions
public class FFiniteScroll : FBaseContainer
{
    protected float _size;
    protected float _scrollRatio;
    protected List<FSizedContainer> _nodes;
    protected FContainer _scrolledContainer;

    // Provide a list of already styled and placed items, they are added to a single scrolled container.
    public FFiniteScroll(float scrollRatio, float size, List<FSizedContainer> nodes)
    {
        _scrollRatio = scrollRatio;
        _size = size;
        _nodes = nodes;
        _scrolledContainer = new FContainer();
        // Nodes keep their own positions; only this container moves.
        AddChild(_scrolledContainer);
        foreach (FSizedContainer node in _nodes)
        {
            _scrolledContainer.AddChild(node);
        }
    }

    public List<FSizedContainer> nodes
    {
        get { return _nodes; }
    }

    #region Public methods

    public void Resize(float size)
    {
        _size = size;
    }

    public void Scroll(float addX)
    {
        addX *= _scrollRatio;
        // Scrolling has no bounds, so the container can move past the first or last node.
        _scrolledContainer.x -= addX;
    }

    public float scrollOffsetX
    {
        get
        {
            // Reads in unscaled units, as the inverse of Scroll. With ratio 0.5, Scroll(10) from 0
            // gives x = -5 and reads back 10. A ratio of 0 reads as infinity or NaN.
            return -_scrolledContainer.x / _scrollRatio;
        }
        set
        {
            _scrolledContainer.x = -value * _scrollRatio;
        }
    }
    #endregion

}
