// Stand-in for GoKit's GoTweenChain: tweens run one after the other, the whole repeated as configured.
using System;
using System.Collections.Generic;

/// <summary>
/// Runs its tweens in the order they were appended; one pass lasts the sum of their lengths. A
/// PingPong pass runs backwards (last tween first, each backwards). Each tween's own completion
/// handler is called when a forward pass finishes it.
/// </summary>
public class GoTweenChain : AbstractGoTween
{
    readonly List<AbstractGoTween> _items = new List<AbstractGoTween>();
    float _position;

    public GoTweenChain(GoTweenCollectionConfig config)
    {
        SetIterations(config.iterations, config.loopType);
    }

    /// <summary>Adds a tween at the end; the chain runs it from now on (Go no longer does).</summary>
    public GoTweenChain append(AbstractGoTween tween)
    {
        Go.removeTween(tween);
        _items.Add(tween);
        _duration += tween.totalDuration;
        return this;
    }

    /// <summary>Called when every pass is done.</summary>
    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        _onComplete = onComplete;
    }

    public override void destroy()
    {
        base.destroy();
        foreach (AbstractGoTween item in _items)
        {
            item.destroy();
        }
    }

    protected override void OnStart()
    {
    }

    /// <summary>Moves the tweens between the last position and this one, in the direction of travel.</summary>
    protected override void SetPosition(float position)
    {
        float from = _position;
        _position = position;
        if (position >= from)
        {
            float offset = 0f;
            foreach (AbstractGoTween item in _items.ToArray())
            {
                float length = item.totalDuration;
                if (offset > position) break;
                float target = Math.Min(position - offset, length);
                if (!item.isDestroyed && (item.time != target || (target >= length && !item.isComplete)))
                {
                    item.Seek(target);
                }
                offset += length;
            }
        }
        else
        {
            float offset = _duration;
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                AbstractGoTween item = _items[i];
                float length = item.totalDuration;
                offset -= length;
                if (offset + length < position) break;
                float target = Math.Max(position - offset, 0f);
                if (!item.isDestroyed && item.time != target)
                {
                    item.Seek(target);
                }
            }
        }
    }

    internal override void CollectTweens(List<GoTween> tweens)
    {
        foreach (AbstractGoTween item in _items)
        {
            item.CollectTweens(tweens);
        }
    }
}
