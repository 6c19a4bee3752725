using UnityEngine;

/// <summary>
/// Moves a node (the follower) along with another (the followed): every update the follower is
/// put back at its start position plus how far the followed node has moved on screen since the
/// follower was made. Stops by itself once the follower leaves the stage; while the followed node
/// is off stage the follower stays where it is.
/// </summary>
public class FNodeFollower
{
    protected FNode _follower;
    protected FNode _followed;
    protected Vector2 _followerStart;
    protected Vector2 _followedStartGlobal;
    protected Futile _futile;

    public FNodeFollower(FNode follower, FNode followed)
    {
        _follower = follower;
        _followed = followed;
        _followerStart = follower.GetPosition();
        _followedStartGlobal = followed.LocalToGlobal(Vector2.zero);
        _futile = Futile.instance;
        if(_futile != null)
        {
            _futile.SignalUpdate += HandleUpdate;
        }
    }

    public FNode follower
    {
        get { return _follower; }
    }

    public void Stop()
    {
        if(_futile != null)
        {
            _futile.SignalUpdate -= HandleUpdate;
            _futile = null;
        }
    }

    protected void HandleUpdate()
    {
        if(!_follower.isOnStage)
        {
            Stop();
            return;
        }
        if(!_followed.isOnStage)
        {
            return;
        }
        Vector2 followedGlobal = _followed.LocalToGlobal(Vector2.zero);
        FContainer parent = _follower.container;
        Vector2 delta;
        if(parent != null)
        {
            delta = parent.GlobalToLocal(followedGlobal) - parent.GlobalToLocal(_followedStartGlobal);
        }
        else
        {
            delta = followedGlobal - _followedStartGlobal;
        }
        _follower.SetPosition(_followerStart + delta);
    }
}
