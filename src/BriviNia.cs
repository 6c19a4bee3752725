/*
 * Holds shared shader instances that stay null until Init builds them, and defines a blur shader
 * that sends its amount to the material and a test shader whose Apply sets nothing.
 */
using UnityEngine;

public class BriviNia
{
    public static FShader Blur;
    public static FShader Test;
    public static FGlowShader Glow;

    /// <summary>
    /// Instances are blocked so the class is only used through its static fields.
    /// </summary>
    private BriviNia() { throw new System.NotSupportedException("Use BriviNia.Init();"); }

    public static void Init()
    {
        Blur = new FBlurShader(0.003f);
        Test = new FTestShader();
        Glow = new FGlowShader(0.001f, new Color(1f, 1f, 1f, 0f));
    }
}

public class FBlurShader : FShader
{
    private float _blurAmount;
	
    public FBlurShader(float blurAmount) : base("BlurShader", Shader.Find("Futile/Blur"))
    {
        _blurAmount = blurAmount;
        needsApply = true;
    }

    public override void Apply(Material mat)
    {
        mat.SetFloat("_BlurAmount", _blurAmount);
    }

    public float blurAmount
    {
        get { return _blurAmount; }
        // needsApply is raised only on a real change, marking the shader so Apply copies the new
        // value into _BlurAmount.
        set { if (_blurAmount != value) { _blurAmount = value; needsApply = true; } }
    }
}

public class FTestShader : FShader
{
    public FTestShader() : base("TestShader", Shader.Find("Futile/Test"))
    {
    }

    public override void Apply(Material mat)
    {
    }
}
