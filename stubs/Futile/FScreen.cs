// Stand-in for Futile's FScreen (Futile 2D framework): the screen size in points (Unity's Screen
// pixels divided by Futile.displayScale), watched every frame; SignalResize fires when the pixel
// size changes.
using System;
using UnityEngine;

public class FScreen
{
    public float pixelWidth;
    public float pixelHeight;

    /// <summary>
    /// Screen size in points.
    /// </summary>
    public float width;
    public float height;
    public float halfWidth;
    public float halfHeight;

    /// <summary>
    /// Where stage point (0,0) sits, as a fraction of the screen.
    /// </summary>
    public float originX;
    public float originY;

    /// <summary>
    /// The user's rotation lock; the game only reads and toggles it.
    /// </summary>
    public bool lockOrientation = false;

    /// <summary>
    /// Fired when the screen's pixel size changes; the argument tells whether it went from
    /// portrait to landscape or back.
    /// </summary>
    public event Action<bool> SignalResize;

    protected FutileParams _futileParams;

    public FScreen(FutileParams futileParams)
    {
        _futileParams = futileParams;
        originX = futileParams.origin.x;
        originY = futileParams.origin.y;
        FResolutionLevel level = FindLevel(Math.Max(Screen.width, Screen.height));
        Futile.resourceScale = level != null ? level.resourceScale : 1f;
        Futile.resourceSuffix = level != null ? level.resourceSuffix : string.Empty;
        ApplyPixelSize(Screen.width, Screen.height);
    }

    public void ToggleLockRotation()
    {
        lockOrientation = !lockOrientation;
    }

    /// <summary>
    /// Called by Futile each frame: notices a new pixel size, recomputes the size in points and
    /// fires SignalResize.
    /// </summary>
    public void Update()
    {
        if (Screen.width == pixelWidth && Screen.height == pixelHeight) return;
        bool wasPortrait = pixelWidth < pixelHeight;
        ApplyPixelSize(Screen.width, Screen.height);
        bool isPortrait = pixelWidth < pixelHeight;
        if (SignalResize != null) SignalResize(wasPortrait != isPortrait);
    }

    /// <summary>
    /// Converts a Unity screen position (pixels, origin bottom-left) to stage points (origin at
    /// the stage origin, y up).
    /// </summary>
    public Vector2 PixelToPoint(Vector2 pixelPosition)
    {
        return new Vector2(pixelPosition.x / Futile.displayScale - width * originX, pixelPosition.y / Futile.displayScale - height * originY);
    }

    protected void ApplyPixelSize(float newPixelWidth, float newPixelHeight)
    {
        pixelWidth = newPixelWidth;
        pixelHeight = newPixelHeight;
        float length = Math.Max(pixelWidth, pixelHeight);
        FResolutionLevel level = FindLevel(length);
        float displayScale = 1f;
        if (level != null)
        {
            displayScale = level.displayScale;
            if (_futileParams.shouldLerpToNearestResolutionLevel && level.maxLength > 0f && length > 0f)
            {
                displayScale = level.displayScale * length / level.maxLength;
            }
        }
        Futile.displayScale = displayScale;
        width = pixelWidth / displayScale;
        height = pixelHeight / displayScale;
        halfWidth = width * 0.5f;
        halfHeight = height * 0.5f;
    }

    /// <summary>
    /// The first level whose maxLength holds the length, else the largest level; null when there
    /// is no level.
    /// </summary>
    protected FResolutionLevel FindLevel(float length)
    {
        if (_futileParams.resLevels.Count == 0) return null;
        foreach (FResolutionLevel level in _futileParams.resLevels)
        {
            if (level.maxLength >= length) return level;
        }
        return _futileParams.resLevels[_futileParams.resLevels.Count - 1];
    }
}
