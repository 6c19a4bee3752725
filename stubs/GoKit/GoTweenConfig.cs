// Stand-in for GoKit's GoTweenConfig: what a GoTween animates and how (properties, ease, delay,
// iterations, completion handler). One config may serve several tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Settings of a tween, built with chained calls: new GoTweenConfig().floatProp("x", 10).setEaseType(...).</summary>
public class GoTweenConfig
{
    /// <summary>Seconds before the tween starts (once, not before each iteration).</summary>
    public float delay;
    public GoEaseType easeType = Go.defaultEaseType;

    internal int iterations = 1;
    internal GoLoopType loopType = GoLoopType.RestartFromBeginning;
    internal Action<AbstractGoTween> onCompleteHandler;
    internal readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();

    /// <summary>Tweens a float (or int) member to value, or by value when isRelative.</summary>
    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        properties.Add(new GoTweenProperty(propertyName, false, new float[] { endValue }, isRelative, false, 0f));
        return this;
    }

    /// <summary>Tweens an int member to value, or by value when isRelative (rounded at each step).</summary>
    public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false)
    {
        properties.Add(new GoTweenProperty(propertyName, false, new float[] { endValue }, isRelative, false, 0f));
        return this;
    }

    /// <summary>Tweens a Color member to value, or by value when isRelative.</summary>
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        properties.Add(new GoTweenProperty(propertyName, true, GoTweenProperty.Components(endValue), isRelative, false, 0f));
        return this;
    }

    /// <summary>
    /// Wobbles a float member around its start value as a sine of the given period (seconds) for the
    /// whole tween, back on the start value at the end. The swing reaches value (so it is value - start),
    /// or is value itself when isRelative.
    /// </summary>
    public GoTweenConfig oscillateFloatProp(string propertyName, float value, float period, bool isRelative = false)
    {
        properties.Add(new GoTweenProperty(propertyName, false, new float[] { value }, isRelative, true, period));
        return this;
    }

    /// <summary>As oscillateFloatProp, on each component (r, g, b, a) of a Color member.</summary>
    public GoTweenConfig oscillateColorProp(string propertyName, Color value, float period, bool isRelative = false)
    {
        properties.Add(new GoTweenProperty(propertyName, true, GoTweenProperty.Components(value), isRelative, true, period));
        return this;
    }

    /// <summary>Called once every iteration is done (not on destroy).</summary>
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    /// <summary>Runs the tween that many times (-1 forever); PingPong runs every other iteration backwards.</summary>
    public GoTweenConfig setIterations(int iterations, GoLoopType loopType = GoLoopType.RestartFromBeginning)
    {
        this.iterations = iterations;
        this.loopType = loopType;
        return this;
    }
}
