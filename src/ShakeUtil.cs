using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shakes nodes: each frame the node is moved by a random offset around where it stands, the
/// offset shrinking to nothing over the duration. Moves made meanwhile by others are kept: only the
/// shake's own offset is taken off at the end or on Cancel.
/// </summary>
public static class ShakeUtil
{
    private sealed class Shake
    {
        public float duration;
        public float amplitude;
        public float elapsed;
        /// <summary>Where the node stands without the offset.</summary>
        public Vector2 origin;
        /// <summary>The position last given to the node.</summary>
        public Vector2 written;
    }

    private static readonly Dictionary<FNode, Shake> _shakes = new Dictionary<FNode, Shake>();
    private static Futile _futile;

    /// <summary>
    /// Shakes the node for duration seconds by up to amplitude points on each axis. A node already
    /// shaking starts again with these values.
    /// </summary>
    public static void Go(FNode node, float duration, float amplitude)
    {
        Listen();
        Shake shake;
        if (!_shakes.TryGetValue(node, out shake))
        {
            shake = new Shake();
            shake.origin = shake.written = new Vector2(node.x, node.y);
            _shakes.Add(node, shake);
        }
        shake.duration = duration;
        shake.amplitude = amplitude;
        shake.elapsed = 0f;
    }

    /// <summary>
    /// Stops the shake and puts the node back where it was.
    /// </summary>
    public static void Cancel(FNode node)
    {
        Shake shake;
        if (node == null || !_shakes.TryGetValue(node, out shake))
        {
            return;
        }
        _shakes.Remove(node);
        MoveBy(node, shake, Vector2.zero);
        if (_shakes.Count == 0 && !ReferenceEquals(_futile, null))
        {
            _futile.SignalUpdate -= HandleUpdate;
            _futile = null;
        }
    }

    private static void HandleUpdate()
    {
        foreach (FNode node in new List<FNode>(_shakes.Keys))
        {
            Shake shake = _shakes[node];
            shake.elapsed += Time.deltaTime;
            if (shake.elapsed >= shake.duration)
            {
                Cancel(node);
                continue;
            }
            float a = shake.amplitude * (1f - shake.elapsed / shake.duration);
            MoveBy(node, shake, new Vector2(RXRandom.Range(-a, a), RXRandom.Range(-a, a)));
        }
    }

    /// <summary>
    /// Puts the node at its origin plus the offset. A move made by others since the last call moves
    /// the origin too.
    /// </summary>
    private static void MoveBy(FNode node, Shake shake, Vector2 offset)
    {
        shake.origin += new Vector2(node.x, node.y) - shake.written;
        node.x = shake.origin.x + offset.x;
        node.y = shake.origin.y + offset.y;
        shake.written = new Vector2(node.x, node.y);
    }

    /// <summary>
    /// Listens to the updates of the running Futile; shakes left from an earlier one (whose nodes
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
            _shakes.Clear();
        }
        _futile = Futile.instance;
        _futile.SignalUpdate += HandleUpdate;
    }
}
