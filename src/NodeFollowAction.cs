/*
 * Calls a callback every frame with a node's global origin for a given duration. Start subscribes
 * HandleUpdate to Futile's update signal. Each update reports the position, subtracts
 * Time.deltaTime, and calls Stop to unsubscribe once the countdown reaches zero or below.
 */
using System;
using UnityEngine;

public class NodeFollowAction
{
    protected FNode _node;
    protected float _countDown;
    protected Action<Vector2> _action;

    public NodeFollowAction(FNode node)
    {
        _node = node;
    }
    
    public virtual void Start(Action<Vector2> action, float duration)
    {
        _countDown = duration;
        _action = action;
        Futile.instance.SignalUpdate += HandleUpdate;
    }

    public virtual void Stop()
    {
        _countDown = 0;
        Futile.instance.SignalUpdate -= HandleUpdate;
    }

    protected virtual void HandleUpdate()
    {
        _action.Invoke(_node.LocalToGlobal(Vector2.zero));
        _countDown -= Time.deltaTime;

        if (_countDown <= 0)
        {
            Stop();
        }
    }
}
