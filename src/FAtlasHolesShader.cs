// Renderer stand-in: the game draws nothing, so this shader only keeps which mask elements cut holes
// in the sprite (and on which of the sprite's elements they were placed) and hands that to the
// material in Apply; no hole is drawn.
using UnityEngine;

/// <summary>
/// Cuts up to two holes in a sprite, each shaped by a mask element of the atlas (e.g. the attack and
/// defense "dig" masks of a character). A hole is placed on a given element of the sprite; when the
/// sprite shows another element, UpdateToDig0/1 places the hole on that one.
/// </summary>
public class FAtlasHolesShader : FShader
{
    private FAtlasElement _hole0Mask;
    private FAtlasElement _hole0DigElement;
    private FAtlasElement _hole1Mask;
    private FAtlasElement _hole1DigElement;

    public FAtlasHolesShader() : base("AtlasHolesShader", Shader.Find("Futile/AtlasHoles"))
    {
        needsApply = true;
    }

    public override void Apply(Material mat)
    {
        mat.SetFloat("_Hole0Enabled", _hole0Mask != null ? 1f : 0f);
        mat.SetFloat("_Hole1Enabled", _hole1Mask != null ? 1f : 0f);
    }

    public void SetHole0(FAtlasElement mask, FAtlasElement digElement)
    {
        _hole0Mask = mask;
        _hole0DigElement = digElement;
        needsApply = true;
    }

    public void ResetHole0()
    {
        _hole0Mask = null;
        _hole0DigElement = null;
        needsApply = true;
    }

    public void SetHole1(FAtlasElement mask, FAtlasElement digElement)
    {
        _hole1Mask = mask;
        _hole1DigElement = digElement;
        needsApply = true;
    }

    public void ResetHole1()
    {
        _hole1Mask = null;
        _hole1DigElement = null;
        needsApply = true;
    }

    /// <summary>Places hole 0 on this element of the sprite; nothing when there is no hole 0.</summary>
    public void UpdateToDig0(FAtlasElement digElement)
    {
        if (_hole0Mask != null && _hole0DigElement != digElement)
        {
            _hole0DigElement = digElement;
            needsApply = true;
        }
    }

    /// <summary>Places hole 1 on this element of the sprite; nothing when there is no hole 1.</summary>
    public void UpdateToDig1(FAtlasElement digElement)
    {
        if (_hole1Mask != null && _hole1DigElement != digElement)
        {
            _hole1DigElement = digElement;
            needsApply = true;
        }
    }
}
