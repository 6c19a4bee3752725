// Renderer stand-in: the game draws nothing, so this shader keeps its glow values (which GoKit
// tweens by name) and hands them to the material in Apply; no glow is drawn.
using UnityEngine;

/// <summary>
/// Glow around the sprite's opaque pixels: glowAmount is the glow's reach in texture space,
/// glowColor its color. Changing either marks the shader for a new Apply.
/// </summary>
public class FGlowShader : FShader
{
    private float _glowAmount;
    private Color _glowColor;

    public FGlowShader(float glowAmount, Color glowColor) : base("GlowShader", Shader.Find("Futile/Glow"))
    {
        _glowAmount = glowAmount;
        _glowColor = glowColor;
        needsApply = true;
    }

    public override void Apply(Material mat)
    {
        mat.SetFloat("_GlowAmount", _glowAmount);
        mat.SetColor("_GlowColor", _glowColor);
    }

    public float glowAmount
    {
        get { return _glowAmount; }
        set { if (_glowAmount != value) { _glowAmount = value; needsApply = true; } }
    }

    public Color glowColor
    {
        get { return _glowColor; }
        set { if (_glowColor != value) { _glowColor = value; needsApply = true; } }
    }
}
