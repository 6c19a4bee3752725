using UnityEngine;

/// <summary>
/// Invisible button covering a width x height rect centred on it: it takes the touches there (a
/// full-screen one locks the screen) and signals as any FButton. Its sprite is never shown.
/// </summary>
public class FEmptyButton : FButton
{
    public FEmptyButton(float width, float height, string clickSoundName = null) :
    base("Futile_White", "Futile_White", null, clickSoundName)
    {
        sprite.isVisible = false;
        SetSize(width, height);
    }

    /// <summary>
    /// Sets the touch area, a rect of that size centred on the button.
    /// </summary>
    public void SetSize(float width, float height)
    {
        hitRect = new Rect(-width * 0.5f, -height * 0.5f, width, height);
    }
}
