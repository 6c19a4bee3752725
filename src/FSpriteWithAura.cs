/*
 * Groups a sprite, a double-size aura behind it and two optional ray bouquets behind both, and
 * animates them in loops: the aura's alpha oscillates, the bouquets swing in opposite directions,
 * and with vibrate the sprite rocks too. The constructor calls Start, so animation begins at
 * creation. Stop ends the animation and also runs when the group leaves the stage.
 */
using UnityEngine;

public class FSpriteWithAura : FContainer
{
    public FSprite sprite;
    public FSprite auraSprite;

    protected bool _vibrate;
    public FSunRaysBouquet bouquet0;
    public FSunRaysBouquet bouquet1;

    private GoTween _tween0;
    private GoTween _tween1;
    private GoTween _tween2;

    public FSpriteWithAura(string element, string auraElement, bool vibrate, FSunRaysBouquet bouquet0, FSunRaysBouquet bouquet1)
    {
        _vibrate = vibrate;
        this.bouquet0 = bouquet0;
        this.bouquet1 = bouquet1;

        // Added first, the bouquets draw behind the aura and the sprite.
        if (bouquet0 != null)
        {
            AddChild(bouquet0);
        }
        if (bouquet1 != null)
        {
            AddChild(bouquet1);
        }
        auraSprite = new FSprite(auraElement);
        auraSprite.scale = 2f;
        sprite = new FSprite(element);
        AddChild(auraSprite);
        AddChild(sprite);
        Start();
    }
    public void setElements(string element, string auraElement)
    {
        sprite.element = Futile.atlasManager.GetElementWithName(element);
        auraSprite.element = Futile.atlasManager.GetElementWithName(auraElement);
    }

    public void Stop()
    {
        // Destroys each tween, clears its field and cancels FxUtils actions on the aura;
        // DynamicBackground pairs this with Start around dungeon mode.
        FxUtils.CancelActions(auraSprite);
        if (_tween0 != null)
        {
            _tween0.destroy();
        }
        _tween0 = null;

        if (_tween1 != null)
        {
            _tween1.destroy();
        }
        _tween1 = null;

        if (_tween2 != null)
        {
            _tween2.destroy();
        }
        _tween2 = null;


    }
    public override void HandleRemovedFromStage()
    {
        Stop();
        base.HandleRemovedFromStage();
    }
    public void Start()
    {
        if (_vibrate)
        {
            // Each loop tweens rotation to an absolute angle and back forever: the sprite to 45
            // over 5 s, bouquet0 to 90 over 3 s and bouquet1 to -90 over 1.9 s. The different
            // periods keep them out of step.
            var cfg = new GoTweenConfig().floatProp("rotation", 45.0f);
            cfg.setIterations(-1, GoLoopType.PingPong);
            cfg.easeType = GoEaseType.SineInOut;
            _tween2 = Go.to(sprite, 5f, cfg);  
        }
        // The aura's alpha starts at 0.7 before FxUtils.OscilAlpha takes over.
        auraSprite.alpha = 0.7f;
        FxUtils.OscilAlpha(auraSprite, 0.5f, 1f);
        if (bouquet0 != null)
        {
            var cfg0 = new GoTweenConfig().floatProp("rotation", 90f);
            cfg0.setIterations(-1, GoLoopType.PingPong);
            cfg0.easeType = GoEaseType.SineInOut;
            _tween0 = Go.to(bouquet0, 3f, cfg0);
        }
        if (bouquet1 != null)
        {
            var cfg1 = new GoTweenConfig().floatProp("rotation", -90f);
            cfg1.setIterations(-1, GoLoopType.PingPong);
            cfg1.easeType = GoEaseType.SineInOut;
            _tween1 = Go.to(bouquet1, 1.9f, cfg1);
        }
    }


}
