using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Swings nodes around where they stand: x and y each follow a sine of their own amplitude and
/// period, fading to nothing over the duration, so the node ends where it started. Moves made
/// meanwhile by others are kept: only the swing's own offset is taken off at the end or on Cancel.
/// </summary>
public static class CenteredOscilUtil
{
    private sealed class Oscil
    {
        public float duration;
        public float amplitudeX;
        public float periodX;
        public float amplitudeY;
        public float periodY;
        public float elapsed;
        /// <summary>Where the node stands without the offset.</summary>
        public Vector2 origin;
        /// <summary>The position last given to the node.</summary>
        public Vector2 written;
    }

    private static readonly Dictionary<FNode, Oscil> _oscils = new Dictionary<FNode, Oscil>();
    private static Futile _futile;

    /// <summary>
    /// Swings the node for duration seconds; the first half period goes towards +amplitude (a
    /// negative amplitude starts the other way). A node already swinging starts again with these
    /// values.
    /// </summary>
    public static void Go(FNode node, float duration, float amplitudeX, float periodX, float amplitudeY, float periodY)
    {
        Listen();
        Oscil oscil;
        if (!_oscils.TryGetValue(node, out oscil))
        {
            oscil = new Oscil();
            oscil.origin = oscil.written = new Vector2(node.x, node.y);
            _oscils.Add(node, oscil);
        }
        oscil.duration = duration;
        oscil.amplitudeX = amplitudeX;
        oscil.periodX = periodX;
        oscil.amplitudeY = amplitudeY;
        oscil.periodY = periodY;
        oscil.elapsed = 0f;
    }

    /// <summary>
    /// Stops the swing and puts the node back where it was.
    /// </summary>
    public static void Cancel(FNode node)
    {
        Oscil oscil;
        if (node == null || !_oscils.TryGetValue(node, out oscil))
        {
            return;
        }
        _oscils.Remove(node);
        MoveBy(node, oscil, Vector2.zero);
        if (_oscils.Count == 0 && !ReferenceEquals(_futile, null))
        {
            _futile.SignalUpdate -= HandleUpdate;
            _futile = null;
        }
    }

    private static void HandleUpdate()
    {
        foreach (FNode node in new List<FNode>(_oscils.Keys))
        {
            Oscil oscil = _oscils[node];
            oscil.elapsed += Time.deltaTime;
            if (oscil.elapsed >= oscil.duration)
            {
                Cancel(node);
                continue;
            }
            float fade = 1f - oscil.elapsed / oscil.duration;
            MoveBy(node, oscil, new Vector2(
                oscil.amplitudeX * Wave(oscil.elapsed, oscil.periodX) * fade,
                oscil.amplitudeY * Wave(oscil.elapsed, oscil.periodY) * fade));
        }
    }

    private static float Wave(float time, float period)
    {
        if (period <= 0f)
        {
            return 0f;
        }
        return (float)Math.Sin(2.0 * Math.PI * time / period);
    }

    /// <summary>
    /// Puts the node at its origin plus the offset. A move made by others since the last call moves
    /// the origin too.
    /// </summary>
    private static void MoveBy(FNode node, Oscil oscil, Vector2 offset)
    {
        oscil.origin += new Vector2(node.x, node.y) - oscil.written;
        node.x = oscil.origin.x + offset.x;
        node.y = oscil.origin.y + offset.y;
        oscil.written = new Vector2(node.x, node.y);
    }

    /// <summary>
    /// Listens to the updates of the running Futile; swings left from an earlier one (whose nodes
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
            _oscils.Clear();
        }
        _futile = Futile.instance;
        _futile.SignalUpdate += HandleUpdate;
    }
}
