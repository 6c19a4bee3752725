// Stand-in for Futile's FSliceButton (Futile 2D framework): a button drawn with a nine-slice sprite
// of any width and height, with an optional label (labelA). It takes single touches inside its hit
// rect (its size, centred); pressing shows the down element and colours and
// plays the sound; releasing inside fires SignalRelease.
using System;
using UnityEngine;

public class FSliceButton : FContainer, FSingleTouchableInterface
{
    public delegate void FSliceButtonSignalDelegate(FSliceButton button);

    protected FSliceSprite _sprite;
    protected FLabel _labelA;
    protected FAtlasElement _upElement;
    protected FAtlasElement _downElement;
    protected Color _upColor;
    protected Color _downColor;
    protected Color _labelUpColor = Color.white;
    protected Color _labelDownColor = Color.white;
    protected string _soundName;
    protected float _width;
    protected float _height;
    protected Rect _hitRect;
    protected bool _isEnabled = true;
    protected bool _isTouchDown = false;

    public event FSliceButtonSignalDelegate SignalRelease;

    /// <summary>
    /// The slice insets are a quarter of the up element's smaller side.
    /// </summary>
    public FSliceButton(float width, float height, string upElementName, string downElementName, Color upColor, Color downColor, string soundName)
    {
        _upElement = Futile.atlasManager.GetElementWithName(upElementName);
        _downElement = downElementName != null ? Futile.atlasManager.GetElementWithName(downElementName) : _upElement;
        _upColor = upColor;
        _downColor = downColor;
        _soundName = soundName;

        float inset = Math.Min(_upElement.sourceSize.x, _upElement.sourceSize.y) * 0.25f;
        _sprite = new FSliceSprite(_upElement, width, height, inset, inset, inset, inset);
        _sprite.color = _upColor;
        AddChild(_sprite);

        SetSize(width, height);

        EnableSingleTouch();
    }

    public FSliceSprite sprite
    {
        get { return _sprite; }
    }

    public FLabel labelA
    {
        get { return _labelA; }
    }

    public Rect hitRect
    {
        get { return _hitRect; }
    }

    public float width
    {
        get { return _width; }
        set { SetSize(value, _height); }
    }

    public float height
    {
        get { return _height; }
        set { SetSize(_width, value); }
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

    /// <summary>
    /// Adds (or replaces) the label, centred and moved up by offsetY.
    /// </summary>
    public FLabel AddLabelA(string fontName, string text, FTextParams textParams, float scale = 1f, float offsetY = 0f, Color? color = null)
    {
        if (_labelA != null) _labelA.RemoveFromContainer();
        _labelA = new FLabel(fontName, text, textParams);
        _labelA.scale = scale;
        _labelA.y = offsetY;
        if (color.HasValue)
        {
            _labelUpColor = color.Value;
            _labelDownColor = color.Value;
        }
        _labelA.color = _isTouchDown ? _labelDownColor : _labelUpColor;
        AddChild(_labelA);
        return _labelA;
    }

    public void SetLabelColors(Color upColor, Color downColor)
    {
        _labelUpColor = upColor;
        _labelDownColor = downColor;
        if (_labelA != null) _labelA.color = _isTouchDown ? _labelDownColor : _labelUpColor;
    }

    /// <summary>
    /// Gives the button that size. A size below what the slice insets need keeps the needed size
    /// on that axis and scales the whole button down so that it still shows at the asked size.
    /// </summary>
    public void SetSizeOrScale(float newWidth, float newHeight)
    {
        float w = Math.Max(newWidth, _sprite.minWidth);
        float h = Math.Max(newHeight, _sprite.minHeight);
        SetSize(w, h);
        float scaleRatio = Math.Min(w > 0f ? newWidth / w : 1f, h > 0f ? newHeight / h : 1f);
        scale = scaleRatio;
    }

    protected void SetSize(float newWidth, float newHeight)
    {
        _width = newWidth;
        _height = newHeight;
        _sprite.width = newWidth;
        _sprite.height = newHeight;
        _hitRect = new Rect(-newWidth * 0.5f, -newHeight * 0.5f, newWidth, newHeight);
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
        if (_labelA != null) _labelA.color = _labelDownColor;
    }

    protected void ShowUp()
    {
        _isTouchDown = false;
        _sprite.element = _upElement;
        _sprite.color = _upColor;
        if (_labelA != null) _labelA.color = _labelUpColor;
    }

    /// <summary>
    /// Claims a touch that begins inside the hit rect while this button and its containers are
    /// visible; a disabled button takes it and does nothing.
    /// </summary>
    public virtual bool HandleSingleTouchBegan(FTouch touch)
    {
        _isTouchDown = false;
        if (!IsAncestryVisible()) return false;
        if (!IsTouchInside(touch)) return false;
        if (!_isEnabled) return true;

        ShowDown();
        if (_soundName != null) FSoundManager.PlaySound(_soundName);
        return true;
    }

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
