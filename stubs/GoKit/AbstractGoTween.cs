// Stand-in for GoKit's AbstractGoTween: the timing shared by GoTween and GoTweenChain (delay,
// iterations, loop type, completion, destroy).
using System;
using System.Collections.Generic;

/// <summary>
/// Something that runs over time: a delay, then iterations of duration seconds each (-1 for forever).
/// Its state is a function of its time, so a chain can move it forwards or backwards.
/// </summary>
public abstract class AbstractGoTween
{
    /// <summary>When true (default), Go drops the tween once it is complete.</summary>
    public bool autoRemoveOnComplete = true;

    protected float _delay;
    /// <summary>Length of one iteration in seconds.</summary>
    protected float _duration;
    protected int _iterations = 1;
    protected GoLoopType _loopType = GoLoopType.RestartFromBeginning;
    protected Action<AbstractGoTween> _onComplete;

    float _time;
    bool _hasStarted;
    int _iteration;
    bool _isComplete;
    bool _isDestroyed;

    internal bool isComplete { get { return _isComplete; } }
    internal bool isDestroyed { get { return _isDestroyed; } }
    internal float time { get { return _time; } }

    /// <summary>Delay plus all iterations; infinite when the iterations are -1.</summary>
    internal float totalDuration
    {
        get { return _iterations < 0 ? float.PositiveInfinity : _delay + _duration * _iterations; }
    }

    protected void SetIterations(int iterations, GoLoopType loopType)
    {
        _iterations = iterations == 0 ? 1 : iterations;
        _loopType = loopType;
    }

    /// <summary>Starts (or goes on) running: Go advances it every frame.</summary>
    public void play()
    {
        if (!_isDestroyed) Go.addTween(this);
    }

    /// <summary>Stops it for good, where it is, without calling its completion handler.</summary>
    public virtual void destroy()
    {
        _isDestroyed = true;
        Go.removeTween(this);
    }

    /// <summary>Called when the delay is over for the first time.</summary>
    protected abstract void OnStart();

    /// <summary>Shows the state at a position (0 to duration) inside one iteration.</summary>
    protected abstract void SetPosition(float position);

    /// <summary>The GoTweens it is made of (itself for a GoTween).</summary>
    internal abstract void CollectTweens(List<GoTween> tweens);

    /// <summary>Advances by dt seconds (Go calls it each frame).</summary>
    internal void Advance(float dt)
    {
        Seek(_time + dt);
    }

    /// <summary>
    /// Goes to a time from its beginning (delay included), forwards or backwards, and calls the
    /// completion handler when it reaches its end.
    /// </summary>
    internal void Seek(float time)
    {
        float total = totalDuration;
        if (time > total) time = total;
        if (time < 0f) time = 0f;
        _time = time;
        MoveToTime(time);
        if (time < total)
        {
            _isComplete = false;
        }
        else if (!_isComplete && !_isDestroyed)
        {
            _isComplete = true;
            if (_onComplete != null) _onComplete(this);
        }
    }

    void MoveToTime(float time)
    {
        if (time < _delay)
        {
            // Back before its start (a chain going backwards): show the start.
            if (_hasStarted) MoveTo(0, 0f);
            return;
        }
        if (!_hasStarted)
        {
            _hasStarted = true;
            _iteration = 0;
            OnStart();
        }
        float t = time - _delay;
        int iteration;
        float local;
        if (_duration <= 0f)
        {
            iteration = _iterations > 0 ? _iterations - 1 : 0;
            local = 0f;
        }
        else
        {
            iteration = (int)Math.Floor(t / _duration);
            local = t - iteration * _duration;
            if (_iterations > 0 && iteration >= _iterations)
            {
                iteration = _iterations - 1;
                local = _duration;
            }
        }
        MoveTo(iteration, local);
    }

    /// <summary>Goes to a place in an iteration, passing through the end of each iteration in between.</summary>
    void MoveTo(int iteration, float local)
    {
        if (iteration - _iteration > 2) _iteration = iteration - 2;
        if (_iteration - iteration > 2) _iteration = iteration + 2;
        while (_iteration < iteration)
        {
            SetPosition(PositionIn(_iteration, _duration));
            _iteration++;
            if (_loopType == GoLoopType.RestartFromBeginning) SetPosition(0f);
        }
        while (_iteration > iteration)
        {
            SetPosition(PositionIn(_iteration, 0f));
            _iteration--;
            if (_loopType == GoLoopType.RestartFromBeginning) SetPosition(_duration);
        }
        SetPosition(PositionIn(iteration, local));
    }

    float PositionIn(int iteration, float local)
    {
        bool backwards = _loopType == GoLoopType.PingPong && iteration % 2 == 1;
        return backwards ? _duration - local : local;
    }
}
