// Stand-in for GoKit's easing: maps a tween's progress (0 to 1) through the curve of a GoEaseType.
using System;

/// <summary>Easing curves on a normalized progress: 0 gives 0 and 1 gives 1.</summary>
internal static class GoEasing
{
    const float BackOvershoot = 1.70158f;

    internal static float Ease(GoEaseType type, float t)
    {
        switch (type)
        {
            case GoEaseType.SineIn: return 1f - (float)Math.Cos(t * Math.PI * 0.5);
            case GoEaseType.SineOut: return (float)Math.Sin(t * Math.PI * 0.5);
            case GoEaseType.SineInOut: return 0.5f - 0.5f * (float)Math.Cos(t * Math.PI);
            case GoEaseType.QuadOut: return 1f - PowerIn(1f - t, 2);
            case GoEaseType.QuartIn: return PowerIn(t, 4);
            case GoEaseType.QuartOut: return 1f - PowerIn(1f - t, 4);
            case GoEaseType.ExpoIn: return ExpoIn(t);
            case GoEaseType.ExpoOut: return 1f - ExpoIn(1f - t);
            case GoEaseType.BackIn: return BackIn(t);
            case GoEaseType.BackOut: return 1f - BackIn(1f - t);
            case GoEaseType.ElasticOut: return ElasticOut(t);
            default: return t;
        }
    }

    static float PowerIn(float t, int power)
    {
        return (float)Math.Pow(t, power);
    }

    /// <summary>2^(10(t-1)), exactly 0 at t = 0.</summary>
    internal static float ExpoIn(float t)
    {
        return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1.0));
    }

    static float BackIn(float t)
    {
        return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
    }

    /// <summary>Overshoots then settles on 1 with a decaying sine, period 0.3.</summary>
    static float ElasticOut(float t)
    {
        if (t <= 0f) return 0f;
        if (t >= 1f) return 1f;
        const double period = 0.3;
        return (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((t - period / 4.0) * 2.0 * Math.PI / period) + 1.0);
    }
}
