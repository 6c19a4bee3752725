using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trail of copies following a node: every frame the node's state is recorded in a cursor T, and
/// each copy takes the state the node had some frames ago (one copy per delay, in frames), fainter
/// the later it is. The trail puts itself in the node's container; when the node leaves its
/// container the copies catch up on its last state.
/// </summary>
public class FSpriteTrail<T> : FContainer where T : BaseCursor2D, new()
{
    protected FNode _target;
    protected List<int> _delays;
    protected List<FNode> _copies = new List<FNode>();
    protected List<float> _copiesAlpha = new List<float>();
    /// <summary>Recorded states, newest first; holds max delay + 1 cursors.</summary>
    protected List<T> _history = new List<T>();
    protected GoTween _fadeTween;

    /// <param name="delays">Frames behind the node for each copy, e.g. 1, 2, 3, 4.</param>
    /// <param name="justBehindTarget">True: the trail sits just behind the node in its container;
    /// false: at the back of that container.</param>
    public FSpriteTrail(FNode target, List<int> delays, bool justBehindTarget = false)
    {
        _target = target;
        _delays = delays;

        int historySize = 1;
        foreach (int delay in delays)
        {
            historySize = Mathf.Max(historySize, delay + 1);
        }

        T first = new T();
        first.SetValuesFromNode(target);
        _history.Add(first);
        for (int i = 1; i < historySize; i++)
        {
            T cursor = new T();
            cursor.SetValuesFromCursor(first);
            _history.Add(cursor);
        }

        // The later the copy, the fainter: with 4 copies alphas are 0.8, 0.6, 0.4, 0.2.
        for (int i = 0; i < delays.Count; i++)
        {
            FNode copy = CreateCopy(target);
            AddChild(copy);
            _copies.Add(copy);
            _copiesAlpha.Add(1f - (i + 1f) / (delays.Count + 1f));
        }
        PlaceCopies();

        if (target.container != null)
        {
            target.container.AddChild(this);
            if (justBehindTarget)
            {
                target.MoveToFront();
            }
            else
            {
                MoveToBack();
            }
        }
    }

    /// <summary>A sprite with the node's element; for a container, a container holding a copy of
    /// its first sprite (as CharacterCursor2D expects).</summary>
    protected static FNode CreateCopy(FNode target)
    {
        FSprite sprite = target as FSprite;
        if (sprite != null)
        {
            return new FSprite(sprite.element);
        }
        FContainer container = target as FContainer;
        if (container != null)
        {
            FSprite firstSprite = container.GetChildAt(0) as FSprite;
            if (firstSprite != null)
            {
                FContainer copy = new FContainer();
                FSprite spriteCopy = new FSprite(firstSprite.element);
                spriteCopy.x = firstSprite.x;
                spriteCopy.y = firstSprite.y;
                spriteCopy.scaleX = firstSprite.scaleX;
                spriteCopy.scaleY = firstSprite.scaleY;
                copy.AddChild(spriteCopy);
                return copy;
            }
        }
        return new FSprite("Futile_White");
    }

    public void FadeIn(float duration)
    {
        StartFade(0f, 1f, duration, null);
    }

    /// <summary>Fades the trail out, then removes it from its container.</summary>
    public void FadeOut(float duration)
    {
        StartFade(alpha, 0f, duration, HandleFadeOutDone);
    }

    protected void StartFade(float from, float to, float duration, System.Action<AbstractGoTween> onComplete)
    {
        if (_fadeTween != null)
        {
            _fadeTween.destroy();
            _fadeTween = null;
        }
        alpha = from;
        GoTweenConfig config = new GoTweenConfig().floatProp("alpha", to);
        if (onComplete != null)
        {
            config.onComplete(onComplete);
        }
        _fadeTween = Go.to(this, duration, config);
    }

    protected void HandleFadeOutDone(AbstractGoTween tween)
    {
        _fadeTween = null;
        RemoveFromContainer();
    }

    public override void HandleAddedToStage()
    {
        Futile.instance.SignalUpdate += HandleUpdate;
        base.HandleAddedToStage();
    }

    public override void HandleRemovedFromStage()
    {
        Futile.instance.SignalUpdate -= HandleUpdate;
        base.HandleRemovedFromStage();
    }

    protected void HandleUpdate()
    {
        // The oldest cursor is reused as the newest one.
        T newest = _history[_history.Count - 1];
        _history.RemoveAt(_history.Count - 1);
        if (_target.container != null)
        {
            newest.SetValuesFromNode(_target);
        }
        else
        {
            newest.SetValuesFromCursor(_history.Count > 0 ? _history[0] : newest);
        }
        _history.Insert(0, newest);

        PlaceCopies();
    }

    protected void PlaceCopies()
    {
        for (int i = 0; i < _copies.Count; i++)
        {
            int index = Mathf.Min(_delays[i], _history.Count - 1);
            _history[index].SetOnNode(_copies[i]);
            _copies[i].alpha *= _copiesAlpha[i];
        }
    }
}
