using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Blinks nodes by their visibility (not their alpha, so fades on the node still work): in each
/// period the node shows for the first visibleRatio of it, then hides.
/// </summary>
public static class BlinkUtil
{
    private sealed class Blink
    {
        public float duration;
        public float period;
        public float visibleRatio;
        public float elapsed;
        public bool wasVisible;
    }

    private static readonly Dictionary<FNode, Blink> _blinks = new Dictionary<FNode, Blink>();
    private static Futile _futile;

    /// <summary>
    /// Blinks the node for duration seconds (float.MaxValue: until Cancel), then shows it as it was.
    /// A node already blinking starts again with these values.
    /// </summary>
    public static void Go(FNode node, float duration, float period, float visibleRatio)
    {
        Listen();
        Blink blink;
        if (!_blinks.TryGetValue(node, out blink))
        {
            blink = new Blink();
            blink.wasVisible = node.isVisible;
            _blinks.Add(node, blink);
        }
        blink.duration = duration;
        blink.period = period;
        blink.visibleRatio = visibleRatio;
        blink.elapsed = 0f;
        node.isVisible = blink.wasVisible;
    }

    /// <summary>
    /// Stops the blink and gives the node back the visibility it had.
    /// </summary>
    public static void Cancel(FNode node)
    {
        Blink blink;
        if (node == null || !_blinks.TryGetValue(node, out blink))
        {
            return;
        }
        _blinks.Remove(node);
        node.isVisible = blink.wasVisible;
        if (_blinks.Count == 0 && !ReferenceEquals(_futile, null))
        {
            _futile.SignalUpdate -= HandleUpdate;
            _futile = null;
        }
    }

    private static void HandleUpdate()
    {
        foreach (FNode node in new List<FNode>(_blinks.Keys))
        {
            Blink blink = _blinks[node];
            blink.elapsed += Time.deltaTime;
            if (blink.elapsed >= blink.duration)
            {
                Cancel(node);
                continue;
            }
            bool on = true;
            if (blink.period > 0f)
            {
                on = (blink.elapsed % blink.period) < blink.period * blink.visibleRatio;
            }
            node.isVisible = blink.wasVisible && on;
        }
    }

    /// <summary>
    /// Listens to the updates of the running Futile; blinks left from an earlier one (whose nodes
    /// are gone) are dropped.
    /// </summary>
    private static void Listen()
    {
        if (ReferenceEquals(_futile, Futile.instance))
        {
            return;
        }
        if (!ReferenceEquals(_futile, null))
        {
            _futile.SignalUpdate -= HandleUpdate;
            _blinks.Clear();
        }
        _futile = Futile.instance;
        _futile.SignalUpdate += HandleUpdate;
    }
}
