using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A streak drawn through the last positions pushed (one a frame, in the sprite's local space):
/// along it, at t from 0 (oldest) to 1 (newest), its width and color are given by two functions.
/// The game has no renderer here: the sprite keeps the positions and the functions, and draws
/// nothing more than its element.
/// </summary>
public class FMotionStreakSprite : FSprite
{
    protected int _maxPositions;
    protected Func<float, float> _widthFunction;
    protected Func<float, Color> _colorFunction;
    /// <summary>Pushed positions, oldest first; at most _maxPositions of them.</summary>
    protected List<Vector2> _positions = new List<Vector2>();

    /// <param name="maxPositions">How many of the last pushed positions the streak goes through.</param>
    public FMotionStreakSprite(string elementName, int maxPositions, Func<float, float> widthFunction, Func<float, Color> colorFunction)
        : base(elementName)
    {
        _maxPositions = Mathf.Max(1, maxPositions);
        _widthFunction = widthFunction;
        _colorFunction = colorFunction;
    }

    /// <summary>Adds a position at the head of the streak; the oldest one goes when there are too many.</summary>
    public void PushPosition(Vector2 position)
    {
        _positions.Add(position);
        while (_positions.Count > _maxPositions)
        {
            _positions.RemoveAt(0);
        }
    }
}
