// Stand-in for Futile's FParticleDefinition (Futile 2D framework): how one particle starts, moves
// and changes over its lifetime (position, speed in points per second, scale, colour, rotation).
using System;
using UnityEngine;

public class FParticleDefinition
{
    public FAtlasElement element;

    public float x = 0f;
    public float y = 0f;

    /// <summary>
    /// Points per second.
    /// </summary>
    public float speedX = 0f;
    public float speedY = 0f;

    /// <summary>
    /// Seconds.
    /// </summary>
    public float lifetime = 1f;

    public float startScale = 1f;
    public float endScale = 1f;

    public Color startColor = Color.white;
    public Color endColor = Color.white;

    /// <summary>
    /// Degrees, clockwise.
    /// </summary>
    public float startRotation = 0f;
    public float endRotation = 0f;

    /// <summary>
    /// Easing (t, b, c, d) of the scale from start to end; linear when null.
    /// </summary>
    public Func<float, float, float, float, float> scaleEaseFunction = null;

    /// <summary>
    /// Easing (t, b, c, d) of the colour from start to end; linear when null.
    /// </summary>
    public Func<float, float, float, float, float> colorEaseFunction = null;

    /// <summary>
    /// Throws FutileException for an element name no loaded atlas holds.
    /// </summary>
    public FParticleDefinition(string elementName)
    {
        element = Futile.atlasManager.GetElementWithName(elementName);
    }
}
