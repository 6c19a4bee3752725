// Stand-in for GoKit's GoTween: animates named public properties or fields of one target.
using System;
using System.Collections.Generic;

/// <summary>
/// Animates the properties of a GoTweenConfig on a target over duration seconds per iteration.
/// Start values are read when the delay is over; Go.to makes one and runs it at once, a chain runs
/// the ones appended to it.
/// </summary>
public class GoTween : AbstractGoTween
{
    /// <summary>The object whose properties are animated.</summary>
    public object target { get; private set; }

    readonly GoEaseType _easeType;
    readonly List<GoTweenProperty> _properties = new List<GoTweenProperty>();

    /// <summary>A tween that does not run until given to Go (Go.addTween, play) or to a chain (append).</summary>
    public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
    {
        this.target = target;
        _duration = duration;
        _delay = config.delay;
        _easeType = config.easeType;
        SetIterations(config.iterations, config.loopType);
        _onComplete = config.onCompleteHandler + onComplete;
        foreach (GoTweenProperty property in config.properties)
        {
            _properties.Add(property.Bind(target));
        }
    }

    internal bool HasProperty(string name)
    {
        return _properties.Exists(p => p.name == name);
    }

    internal IEnumerable<string> propertyNames
    {
        get { return _properties.ConvertAll(p => p.name); }
    }

    /// <summary>Stops animating a property (an oscillation goes back to its start value).</summary>
    internal void RemoveProperty(string name)
    {
        foreach (GoTweenProperty property in _properties.FindAll(p => p.name == name))
        {
            property.RestoreOscillationStart();
            _properties.Remove(property);
        }
    }

    protected override void OnStart()
    {
        foreach (GoTweenProperty property in _properties)
        {
            property.Start();
        }
    }

    protected override void SetPosition(float position)
    {
        float progress = _duration > 0f ? Math.Min(Math.Max(position / _duration, 0f), 1f) : 1f;
        float eased = progress >= 1f ? 1f : progress <= 0f ? 0f : GoEasing.Ease(_easeType, progress);
        foreach (GoTweenProperty property in _properties.ToArray())
        {
            property.Apply(progress, eased, _duration);
        }
    }

    internal override void CollectTweens(List<GoTween> tweens)
    {
        tweens.Add(this);
    }
}
