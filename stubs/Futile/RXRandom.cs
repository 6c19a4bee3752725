// Stand-in for Futile's RXRandom (Futile 2D framework utilities): random numbers for the game.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class RXRandom
{
    private static System.Random _random = new System.Random();

    /// <summary>
    /// From 0 (included) to 1 (excluded).
    /// </summary>
    public static float Float()
    {
        return (float)_random.NextDouble();
    }

    /// <summary>
    /// From 0 (included) to max (excluded).
    /// </summary>
    public static float Float(float max)
    {
        return (float)_random.NextDouble() * max;
    }

    /// <summary>
    /// From min (included) to max (excluded).
    /// </summary>
    public static float Range(float min, float max)
    {
        return min + (float)_random.NextDouble() * (max - min);
    }

    /// <summary>
    /// From min (included) to max (excluded); min when max is not above min.
    /// </summary>
    public static int Range(int min, int max)
    {
        if (max <= min) return min;
        return _random.Next(min, max);
    }

    /// <summary>
    /// From 0 (included) to max (excluded); 0 when max is not above 0.
    /// </summary>
    public static int Int(int max)
    {
        if (max <= 0) return 0;
        return _random.Next(max);
    }

    /// <summary>
    /// One item of the list; the default value for an empty list.
    /// </summary>
    public static T AnyItem<T>(List<T> items)
    {
        if (items == null || items.Count == 0) return default(T);
        return items[_random.Next(items.Count)];
    }

    /// <summary>
    /// A vector of length 1 in a random direction.
    /// </summary>
    public static Vector2 Vector2Normalized()
    {
        double angle = _random.NextDouble() * Math.PI * 2.0;
        return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
    }
}
