// Stand-in for GoKit's Go: the MonoBehaviour that runs every tween, one step per frame, made on
// its own GameObject the first time it is needed (and again after the old one is destroyed).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Runs the tweens: Go.to starts one; each frame's Update advances all by Time.deltaTime.</summary>
public class Go : MonoBehaviour
{
    /// <summary>Ease of the GoTweenConfigs made from now on.</summary>
    public static GoEaseType defaultEaseType = GoEaseType.Linear;
    /// <summary>What a new tween does to properties that a running tween already animates on the same target.</summary>
    public static GoDuplicatePropertyRuleType duplicatePropertyRule = GoDuplicatePropertyRuleType.None;

    static Go _instance;

    readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();

    static Go instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("GoKit").AddComponent<Go>();
            }
            return _instance;
        }
    }

    /// <summary>Makes a tween of target's properties and runs it from now on.</summary>
    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    /// <summary>Runs a tween (or chain) from now on, applying duplicatePropertyRule to a GoTween.</summary>
    public static void addTween(AbstractGoTween tween)
    {
        Go go = instance;
        if (go._tweens.Contains(tween)) return;
        GoTween goTween = tween as GoTween;
        if (goTween != null && duplicatePropertyRule != GoDuplicatePropertyRuleType.None)
        {
            go.ApplyDuplicatePropertyRule(goTween);
        }
        go._tweens.Add(tween);
    }

    /// <summary>Destroys every running tween of that target, and every chain holding one.</summary>
    public static void killAllTweensWithTarget(object target)
    {
        if (_instance == null) return;
        List<GoTween> tweens = new List<GoTween>();
        foreach (AbstractGoTween tween in _instance._tweens.ToArray())
        {
            tweens.Clear();
            tween.CollectTweens(tweens);
            if (tweens.Exists(t => ReferenceEquals(t.target, target))) tween.destroy();
        }
    }

    internal static void removeTween(AbstractGoTween tween)
    {
        if (_instance != null) _instance._tweens.Remove(tween);
    }

    void ApplyDuplicatePropertyRule(GoTween tween)
    {
        List<GoTween> running = new List<GoTween>();
        foreach (AbstractGoTween other in _tweens)
        {
            if (!other.isDestroyed && !other.isComplete) other.CollectTweens(running);
        }
        foreach (GoTween other in running)
        {
            if (other == tween || !ReferenceEquals(other.target, tween.target)) continue;
            foreach (string name in new List<string>(tween.propertyNames))
            {
                if (other.HasProperty(name)) other.RemoveProperty(name);
            }
        }
    }

    void Update()
    {
        float dt = Time.deltaTime;
        // Newest first, as GoKit does: of two tweens started in a row that end together, the second
        // has ended when the first one's onComplete runs (FDoor's leaves, whose handler cancels both).
        AbstractGoTween[] running = _tweens.ToArray();
        for (int i = running.Length - 1; i >= 0; i--)
        {
            AbstractGoTween tween = running[i];
            if (!tween.isDestroyed && !tween.isComplete && _tweens.Contains(tween))
            {
                tween.Advance(dt);
            }
        }
        _tweens.RemoveAll(t => t.isDestroyed || (t.isComplete && t.autoRemoveOnComplete));
    }
}
