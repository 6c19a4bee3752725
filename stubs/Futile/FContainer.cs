// Stand-in for Futile's FContainer (Futile 2D framework): a node holding child nodes, drawn in
// order (the last child in front). Adding a child to a container on the stage puts the child's
// whole subtree on the stage.
using System;
using System.Collections.Generic;

public class FContainer : FNode
{
    protected List<FNode> _childNodes = new List<FNode>();

    public FContainer()
    {
    }

    /// <summary>
    /// Adds the node in front of the other children. A node held by another container leaves it
    /// first; a node already in this one just moves to the front.
    /// </summary>
    public void AddChild(FNode node)
    {
        if (node == null) throw new FutileException("FContainer.AddChild: the node is null");
        if (node == this) throw new FutileException("FContainer.AddChild: a container cannot hold itself");
        if (node.container == this)
        {
            MoveChildToIndex(node, _childNodes.Count);
            return;
        }
        if (node.container != null) node.container.RemoveChild(node);
        _childNodes.Add(node);
        node.SetContainer(this);
        if (_isOnStage) node.HandleAddedToStage();
    }

    public void RemoveChild(FNode node)
    {
        if (node == null || node.container != this) return;
        _childNodes.Remove(node);
        node.SetContainer(null);
        if (node.isOnStage) node.HandleRemovedFromStage();
    }

    public void RemoveAllChildren()
    {
        List<FNode> children = new List<FNode>(_childNodes);
        foreach (FNode child in children)
        {
            RemoveChild(child);
        }
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException for an index outside the children.
    /// </summary>
    public FNode GetChildAt(int index)
    {
        return _childNodes[index];
    }

    public int GetChildCount()
    {
        return _childNodes.Count;
    }

    /// <summary>
    /// Reorders a child of this container without any stage notification.
    /// </summary>
    public void MoveChildToIndex(FNode node, int index)
    {
        int oldIndex = _childNodes.IndexOf(node);
        if (oldIndex < 0) return;
        _childNodes.RemoveAt(oldIndex);
        index = Math.Max(0, Math.Min(index, _childNodes.Count));
        _childNodes.Insert(index, node);
    }

    /// <summary>
    /// Puts this container then each child (recursively) on the stage.
    /// </summary>
    public override void HandleAddedToStage()
    {
        if (_isOnStage) return;
        base.HandleAddedToStage();
        List<FNode> children = new List<FNode>(_childNodes);
        foreach (FNode child in children)
        {
            if (child.container == this && !child.isOnStage) child.HandleAddedToStage();
        }
    }

    public override void HandleRemovedFromStage()
    {
        if (!_isOnStage) return;
        base.HandleRemovedFromStage();
        List<FNode> children = new List<FNode>(_childNodes);
        foreach (FNode child in children)
        {
            if (child.container == this && child.isOnStage) child.HandleRemovedFromStage();
        }
    }
}
