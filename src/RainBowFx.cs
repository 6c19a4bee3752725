using UnityEngine;

/// <summary>
/// A screen-wide veil whose color runs through the rainbow (red, yellow, green, cyan, blue, magenta
/// and back to red) once every duration seconds, at the given alpha. Without loop it removes itself
/// after one round.
/// </summary>
public class RainBowFx : FContainer
{
    protected FSprite _veil;
    protected float _duration;
    protected bool _loop;
    protected float _time;

    public RainBowFx(float alpha, float duration, bool loop)
    {
        _duration = duration;
        _loop = loop;

        _veil = new FSprite("Futile_White");
        _veil.scaleX = Futile.screen.width / _veil.textureRect.width;
        _veil.scaleY = Futile.screen.height / _veil.textureRect.height;
        _veil.alpha = alpha;
        AddChild(_veil);
        ShowHue(0f);
    }

    public override void HandleAddedToStage()
    {
        Futile.instance.SignalUpdate += HandleUpdate;
        base.HandleAddedToStage();
    }

    public override void HandleRemovedFromStage()
    {
        Futile.instance.SignalUpdate -= HandleUpdate;
        base.HandleRemovedFromStage();
    }

    protected void HandleUpdate()
    {
        _time += Time.deltaTime;
        if (_duration <= 0f || (!_loop && _time >= _duration))
        {
            RemoveFromContainer();
            return;
        }
        ShowHue((_time % _duration) / _duration);
    }

    /// <summary>hue in [0, 1): 0 red, 1/6 yellow, 1/3 green, 1/2 cyan, 2/3 blue, 5/6 magenta.</summary>
    protected void ShowHue(float hue)
    {
        float h = hue * 6f;
        int sector = Mathf.FloorToInt(h) % 6;
        float f = h - Mathf.Floor(h);
        Color color;
        switch (sector)
        {
            case 0: color = new Color(1f, f, 0f, 1f); break;
            case 1: color = new Color(1f - f, 1f, 0f, 1f); break;
            case 2: color = new Color(0f, 1f, f, 1f); break;
            case 3: color = new Color(0f, 1f - f, 1f, 1f); break;
            case 4: color = new Color(f, 0f, 1f, 1f); break;
            default: color = new Color(1f, 0f, 1f - f, 1f); break;
        }
        _veil.color = color;
    }
}
