// Stand-in for GoKit's GoEaseExponential: exponential ease functions in the (time, begin, change, duration) form.
/// <summary>Exponential easing as functions of (t time, b begin value, c change, d duration).</summary>
public static class GoEaseExponential
{
    /// <summary>Slow start: b + c * 2^(10(t/d - 1)); b at t = 0.</summary>
    public static float EaseIn(float t, float b, float c, float d)
    {
        return b + c * GoEasing.ExpoIn(d > 0f ? t / d : 1f);
    }

    /// <summary>Fast start: b + c * (1 - 2^(-10 t/d)); b + c at t = d.</summary>
    public static float EaseOut(float t, float b, float c, float d)
    {
        return b + c * (1f - GoEasing.ExpoIn(1f - (d > 0f ? t / d : 1f)));
    }
}
