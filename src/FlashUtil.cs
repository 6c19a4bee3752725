using UnityEngine;

/// <summary>
/// A colored copy of a sprite, drawn additively over it in another container, that keeps to the
/// sprite's place, size and turn while it fades out.
/// </summary>
public class FlashUtil
{
    protected FSprite _sprite;
    protected FSprite _overSprite;
    protected FContainer _container;
    protected Futile _futile;

    protected FlashUtil(FSprite sprite, FSprite overSprite, FContainer container)
    {
        _sprite = sprite;
        _overSprite = overSprite;
        _container = container;
    }

    /// <summary>
    /// Adds the copy, colored, to the container; after delay it fades out over duration, then it is
    /// removed.
    /// </summary>
    public static FSprite FlashOverFollow(FSprite sprite, Color color, FContainer container, float delay, float duration)
    {
        FSprite overSprite = new FSprite(sprite.element);
        overSprite.anchorX = sprite.anchorX;
        overSprite.anchorY = sprite.anchorY;
        overSprite.shader = FShader.AdditiveColor;
        overSprite.color = color;
        container.AddChild(overSprite);

        FlashUtil flash = new FlashUtil(sprite, overSprite, container);
        flash.Follow();
        flash._futile = Futile.instance;
        flash._futile.SignalUpdate += flash.Follow;

        GoTweenConfig config = new GoTweenConfig()
            .floatProp("alpha", 0f)
            .setDelay(delay)
            .onComplete(flash.HandleFaded)
            .setEaseType(GoEaseType.ExpoOut);
        Go.to(overSprite, duration, config);
        return overSprite;
    }

    /// <summary>
    /// Puts the copy over the sprite, while the sprite is on the stage.
    /// </summary>
    protected void Follow()
    {
        if (!_sprite.isOnStage || _overSprite.container == null)
        {
            return;
        }
        _overSprite.SetPosition(_container.GlobalToLocal(_sprite.LocalToGlobal(Vector2.zero)));
        float scaleX = _sprite.scaleX;
        float scaleY = _sprite.scaleY;
        float rotation = _sprite.rotation;
        for (FNode node = _sprite.container; node != null; node = node.container)
        {
            scaleX *= node.scaleX;
            scaleY *= node.scaleY;
            rotation += node.rotation;
        }
        for (FNode node = _container; node != null; node = node.container)
        {
            scaleX /= node.scaleX == 0f ? 1f : node.scaleX;
            scaleY /= node.scaleY == 0f ? 1f : node.scaleY;
            rotation -= node.rotation;
        }
        _overSprite.scaleX = scaleX;
        _overSprite.scaleY = scaleY;
        _overSprite.rotation = rotation;
    }

    protected void HandleFaded(AbstractGoTween tween)
    {
        _futile.SignalUpdate -= Follow;
        _overSprite.RemoveFromContainer();
    }
}
