// Stand-in for Futile's FButton (Futile 2D framework): a sprite that takes single touches inside
// its hit rect (the up element's rectangle, in local space). Pressing shows the down element and
// colour, fires SignalPress and plays the sound; releasing inside fires SignalRelease.
using System;
using UnityEngine;

public class FButton : FContainer, FSingleTouchableInterface
{
    protected FSprite _sprite;
    protected FAtlasElement _upElement;
    protected FAtlasElement _downElement;
    protected string _soundName;
    protected Color _upColor = Color.white;
    protected Color _downColor = Color.white;
    protected Rect _hitRect;
    protected bool _isEnabled = true;
    protected bool _isTouchDown = false;

    /// <summary>
    /// When true, a disabled button lets touches go to what is behind it; otherwise a disabled
    /// button still takes the touches inside its hit rect and does nothing with them.
    /// </summary>
    public bool letTouchesIfNotEnabled = false;

    public event Action<FButton> SignalPress;
    public event Action<FButton> SignalRelease;

    /// <summary>
    /// A null down element shows the up element when pressed; the over element is not used (there
    /// is no hovering); a null sound plays nothing.
    /// </summary>
    public FButton(string upElementName, string downElementName = null, string overElementName = null, string soundName = null)
    {
        _upElement = Futile.atlasManager.GetElementWithName(upElementName);
        _downElement = downElementName != null ? Futile.atlasManager.GetElementWithName(downElementName) : _upElement;
        _soundName = soundName;

        _sprite = new FSprite(_upElement);
        AddChild(_sprite);
        UpdateHitRect();

        EnableSingleTouch();
    }

    public FSprite sprite
    {
        get { return _sprite; }
    }

    public Rect hitRect
    {
        get { return _hitRect; }
        set { _hitRect = value; }
    }

    public bool isEnabled
    {
        get { return _isEnabled; }
        set
        {
            _isEnabled = value;
            if (!_isEnabled && _isTouchDown) ShowUp();
        }
    }

    public void SetColors(Color upColor, Color downColor)
    {
        _upColor = upColor;
        _downColor = downColor;
        _sprite.color = _isTouchDown ? _downColor : _upColor;
    }

    /// <summary>
    /// Null names keep the current up or down element; the hit rect follows the up element.
    /// </summary>
    public void SetElements(string upElementName, string downElementName, string overElementName)
    {
        if (upElementName != null) _upElement = Futile.atlasManager.GetElementWithName(upElementName);
        if (downElementName != null) _downElement = Futile.atlasManager.GetElementWithName(downElementName);
        _sprite.element = _isTouchDown ? _downElement : _upElement;
        UpdateHitRect();
    }

    protected void UpdateHitRect()
    {
        Vector2 size = _upElement.sourceSize;
        _hitRect = new Rect(-size.x * 0.5f, -size.y * 0.5f, size.x, size.y);
    }

    protected bool IsTouchInside(FTouch touch)
    {
        return _hitRect.Contains(GetLocalTouchPosition(touch));
    }

    protected void ShowDown()
    {
        _isTouchDown = true;
        _sprite.element = _downElement;
        _sprite.color = _downColor;
    }

    protected void ShowUp()
    {
        _isTouchDown = false;
        _sprite.element = _upElement;
        _sprite.color = _upColor;
    }

    /// <summary>
    /// Claims a touch that begins inside the hit rect while this button and its containers are
    /// visible.
    /// </summary>
    public virtual bool HandleSingleTouchBegan(FTouch touch)
    {
        _isTouchDown = false;
        if (!IsAncestryVisible()) return false;
        if (!IsTouchInside(touch)) return false;
        if (!_isEnabled) return !letTouchesIfNotEnabled;

        ShowDown();
        if (_soundName != null) FSoundManager.PlaySound(_soundName);
        if (SignalPress != null) SignalPress(this);
        return true;
    }

    /// <summary>
    /// Leaving the hit rect releases the button (_isTouchDown false); coming back presses it
    /// again.
    /// </summary>
    public virtual void HandleSingleTouchMoved(FTouch touch)
    {
        if (!_isEnabled) return;
        bool inside = IsTouchInside(touch);
        if (inside && !_isTouchDown) ShowDown();
        else if (!inside && _isTouchDown) ShowUp();
    }

    public virtual void HandleSingleTouchEnded(FTouch touch)
    {
        bool wasDown = _isTouchDown;
        if (_isTouchDown) ShowUp();
        if (!_isEnabled) return;
        if (wasDown && IsTouchInside(touch))
        {
            if (SignalRelease != null) SignalRelease(this);
        }
    }

    public virtual void HandleSingleTouchCanceled(FTouch touch)
    {
        if (_isTouchDown) ShowUp();
    }

    public override void HandleRemovedFromStage()
    {
        if (_isTouchDown) ShowUp();
        base.HandleRemovedFromStage();
    }
}
