/*
 * A full-screen dark button that passes taps to tappedAction only after a delay that starts when
 * it is added to the stage. It can also show a see-through hole drawn by a shader. Activation
 * copies tappedAction into _inTappedAction, so a tappedAction assigned afterwards is not used
 * until the next activation. Removal from the stage clears activation and cancels any pending
 * callback. Resize events stretch the button to cover the screen.
 */
using UnityEngine;
using System;

public class Veil : FContainer
{
    private FButton _veil;
    public Action<Veil> tappedAction;
    protected Action<Veil> _inTappedAction;
    protected float oldWidth;
    protected float oldHeight;

    protected FSprite _spriteHole;
    public float defaultTapOutActiveDelay = 1f;

    public Veil(float alpha = 0.5f)
    {
        _veil = new FButton("Futile_White", "Futile_White", null, null);
        _veil.SetColors(new Color(0f, 0f, 0f), new Color(0f, 0f, 0f));
        _veil.alpha = alpha;
        _veil.SignalRelease += HandleTap;
        // ContextualPopupManager overrides this default.
        tappedAction = PopupManager.Instance.OutsideTap;
        AddChild(_veil);
        Update();
    }

    public override void HandleAddedToStage()
    {
        Futile.screen.SignalResize += HandleResize;
        base.HandleAddedToStage();
        
        // Taps are ignored until this callback fires.
        Futile.instance.StartDelayedCallback(ActivateTapOutside, defaultTapOutActiveDelay);
        
        HandleResize(false);
    }

    protected void ActivateTapOutside()
    {
        _inTappedAction = tappedAction;
    }

    /// <summary>
    /// Rescheduling happens only when the delay differs from the stored one, and the new delay
    /// becomes the default for later stage additions. A delay of zero or less activates taps at
    /// once.
    /// </summary>
    public void ForceActivateTapOutside(float delay)
    {
        if(delay != defaultTapOutActiveDelay)
        {
            defaultTapOutActiveDelay = delay;
            Futile.instance.StopDelayedCall(ActivateTapOutside);
            if(delay <= 0f)
            {
                ActivateTapOutside();
            }
            else
            {
                Futile.instance.StartDelayedCallback(ActivateTapOutside, delay);
            }
        }
    }

    public override void HandleRemovedFromStage()
    {
        Futile.screen.SignalResize -= HandleResize;

        // A null value here means activation is still pending, so the scheduled callback is
        // cancelled.
        if(_inTappedAction == null)
        {
            Futile.instance.StopDelayedCall(ActivateTapOutside);
        }
        _inTappedAction = null;

        if(_veil.sprite.shader is FSpriteHolesShader)
        {
            (_veil.sprite.shader as FSpriteHolesShader).UpdateEveryFrameHole0(false);
        }

        base.HandleRemovedFromStage();
    }

    protected void HandleTap(FButton button)
    {
        if(_inTappedAction != null)
        {
            _inTappedAction(this);
        }
    }

    public bool TapActivated()
    {
        return _inTappedAction != null;
    }

    protected void HandleResize(bool wasOrientationChange)
    {
        // oldWidth and oldHeight start at zero, so the call made on stage addition updates the
        // size on its first run.
        if(oldWidth != Futile.screen.width || oldHeight != Futile.screen.height)
        {
            oldWidth = Futile.screen.width;
            oldHeight = Futile.screen.height;
            Update();
        }
    }

    protected void Update()
    {
        // The white texture is stretched to the screen size on each axis.
        _veil.scaleX = Futile.screen.width / _veil.sprite.textureRect.width;
        _veil.scaleY = Futile.screen.height / _veil.sprite.textureRect.height;
    }

    public FSprite spriteHole
    {
        get { return _spriteHole; }
    }

    public void SetHole(FSprite sprite)
    {
        // Any previous hole sprite is removed first, so the veil holds at most one.
        if(_spriteHole != null)
        {
            _spriteHole.RemoveFromContainer();
            _spriteHole = null;
        }

        if(sprite == null)
        {
            if(_veil.sprite.shader is FSpriteHolesShader)
            {
                (_veil.sprite.shader as FSpriteHolesShader).UpdateEveryFrameHole0(false);
                _veil.sprite.shader = FShader.Basic;
            }
            return;
        }

        _spriteHole = sprite;
        // The hole sprite itself is invisible; only its shape reaches the shader.
        sprite.alpha = 0f;
        FSpriteHolesShader shader = new FSpriteHolesShader();
        shader.SetHole0(sprite);
        _veil.sprite.shader = shader;

        // A sprite already placed in a container, such as the follower wrapper, stays where it is.
        if(sprite.container == null)
        {
            AddChild(sprite);
        }
    }
}
