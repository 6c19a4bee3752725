// Renderer stand-in: the game draws nothing, so this shader only keeps where its hole is on screen
// (read from the hole sprite, every frame if asked) and hands that to the material in Apply; no hole
// is drawn.
using UnityEngine;

/// <summary>
/// Cuts a hole in a sprite with the shape of another sprite (usually invisible), placed where that
/// sprite is on screen. The hole is read when set; with UpdateEveryFrameHole0(true) it follows the
/// hole sprite every frame.
/// </summary>
public class FSpriteHolesShader : FShader
{
    private FSprite _hole0Sprite;
    private bool _updateEveryFrameHole0;
    /// <summary>Hole 0 on screen: centre, and the global vectors from the centre to the right and top edges.</summary>
    private Vector2 _hole0Center;
    private Vector2 _hole0HalfRight;
    private Vector2 _hole0HalfUp;

    public FSpriteHolesShader() : base("SpriteHolesShader", Shader.Find("Futile/SpriteHoles"))
    {
        needsApply = true;
    }

    public override void Apply(Material mat)
    {
        mat.SetFloat("_Hole0Enabled", _hole0Sprite != null ? 1f : 0f);
        mat.SetFloat("_Hole0X", _hole0Center.x);
        mat.SetFloat("_Hole0Y", _hole0Center.y);
        mat.SetFloat("_Hole0RightX", _hole0HalfRight.x);
        mat.SetFloat("_Hole0RightY", _hole0HalfRight.y);
        mat.SetFloat("_Hole0UpX", _hole0HalfUp.x);
        mat.SetFloat("_Hole0UpY", _hole0HalfUp.y);
    }

    public void SetHole0(FSprite sprite)
    {
        _hole0Sprite = sprite;
        needsApply = true;
        ReadHole0();
    }

    /// <summary>Starts or stops following the hole sprite every frame.</summary>
    public void UpdateEveryFrameHole0(bool on)
    {
        if (on == _updateEveryFrameHole0)
        {
            return;
        }
        _updateEveryFrameHole0 = on;
        if (on)
        {
            Futile.instance.SignalUpdate += ReadHole0;
        }
        else
        {
            Futile.instance.SignalUpdate -= ReadHole0;
        }
    }

    private void ReadHole0()
    {
        if (_hole0Sprite == null)
        {
            return;
        }
        Rect rect = _hole0Sprite.textureRect;
        Vector2 center = _hole0Sprite.LocalToGlobal(Vector2.zero);
        Vector2 halfRight = _hole0Sprite.LocalToGlobal(new Vector2(rect.width * 0.5f, 0f)) - center;
        Vector2 halfUp = _hole0Sprite.LocalToGlobal(new Vector2(0f, rect.height * 0.5f)) - center;
        if (center != _hole0Center || halfRight != _hole0HalfRight || halfUp != _hole0HalfUp)
        {
            _hole0Center = center;
            _hole0HalfRight = halfRight;
            _hole0HalfUp = halfUp;
            needsApply = true;
        }
    }
}
