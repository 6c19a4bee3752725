// Stand-in for Futile's FShader (Futile 2D framework): a named shader with its parameters. Nothing
// is drawn; Apply(Material) only writes the parameters into the material when asked.
using UnityEngine;

public class FShader
{
    public static FShader Basic = new FShader("Basic", Shader.Find("Futile/Basic"));
    public static FShader AdditiveColor = new FShader("AdditiveColor", Shader.Find("Futile/AdditiveColor"));

    /// <summary>
    /// Set by shaders whose parameters changed, so that Apply runs again.
    /// </summary>
    public bool needsApply = false;

    public FShader(string name, Shader shader)
    {
    }

    /// <summary>
    /// Writes this shader's parameters into the material; the base shader has none.
    /// </summary>
    public virtual void Apply(Material mat)
    {
    }
}
