/*
 * Provides game-specific visual effects as static helpers on a singleton subclass of FxUtils, plus
 * MiniGrabsUtil, which flies small sprites into a target container. The effects add nodes to the
 * current page or a given container and animate them with Go tweens. Their fade tweens finish by
 * calling FxHelper.Instance.RemoveFromContainer. MiniGrabsUtil moves each sprite in two tween
 * stages: a short outward burst on the page, then a move inside the final container to the target.
 * incAction runs on each arrival and endAction runs when the last sprite lands.
 */
using System;
using UnityEngine;

public sealed class FxGameUtils : FxUtils
{
    //The only possible instance is Instance
    private static readonly FxGameUtils instance = new FxGameUtils();
    /// <summary>
    /// An explicit static constructor keeps the type from being marked beforefieldinit, so the
    /// instance is built no earlier than the first use of the class.
    /// </summary>
    static FxGameUtils(){}
    private FxGameUtils(){}
    public static FxGameUtils Instance
    {
        get
        {
            return instance;
        }
    }

    //---

    public static void ShortBump(GridTile tile)
    {
        // When tile.c is zero or more, the tile bumps its own scale; otherwise the generic
        // FxUtils.Bump runs with fixed values.
        if (tile.c >= 0)
        {
            tile.BumpScale(0.2f);
        }
        else
        {
            FxUtils.Bump(tile, 0.3f, 1.2f);
        }
    }

    //---

    public static FLabel TextNote(string text, Vector2 pos)
    {
        return TextNote(text, pos, Futile.white, Main.instance.currentPage);
    }

    public static FLabel TextNote(string text, Vector2 pos, Color color)
    {
        // Keeps the note on screen: its top stays below half the screen height plus 3, and its x
        // stays between the left and right screen edges.
        return TextNote(text, pos, color, Main.instance.currentPage, Futile.screen.halfHeight + 3, -Futile.screen.halfWidth, Futile.screen.halfWidth);
    }

    public static FLabel TextNote(string text, Vector2 pos, Color color, FContainer container)
    {
        // The very large limits leave the note effectively unclamped.
        return TextNote(text, pos, color, container, 1000000000);
    }

    public static FLabel TextNote(string text, Vector2 pos, Color color, FContainer container, float limitY)
    {
        return TextNote(text, pos, color, container, limitY, -1000000000, 1000000000);
    }

    public static FLabel TextNote(string text, Vector2 pos, Color color, FContainer container, float limitY, float minX, float maxX)
    {
        var label = new FLabel("gridfont96", text, Config.textParams);
        label.x = pos.x;
        label.y = pos.y;
        label.color = color;
        container.AddChild(label);
        return LabelNote(label, limitY, minX, maxX);
    }

    public static FLabel LabelNote(FLabel label, bool animated = true)
    {
        return LabelNote(label, Futile.screen.halfHeight + 3, -Futile.screen.halfWidth, Futile.screen.halfWidth, animated);
    }

    /// <summary>
    /// x is clamped so the label's half-width stays within minX..maxX, and the min check runs last,
    /// so it wins when the text is wider than the range. The label then rises 40 units, unless its
    /// top would pass limitY while the top is not already above it. Example: y 100, height 20 and
    /// limitY 145 give finalY 135; with limitY 150 it stays 140.
    /// </summary>
    public static FLabel LabelNote(FLabel label, float limitY, float minX, float maxX, bool animated = true)
    {
        if (label.x + label.textRect.width * 0.5f > maxX)
        {
            label.x = maxX - label.textRect.width * 0.5f;
        }
        if (label.x - label.textRect.width * 0.5f < minX)
        {
            label.x = minX + label.textRect.width * 0.5f;
        }
        float finalY = label.y + 40f;
        if (finalY + label.textRect.height * 0.5f > limitY)
        {
            if (label.y + label.textRect.height * 0.5f <= limitY) //than current
            {
                finalY = limitY - label.textRect.height * 0.5f;
            }
        }

        // Three tweens overlap: alpha goes to 0 over 2 and then removes the label, y rises over
        // 2.25, and scale grows elastically from 0 over 0.75.
        if (animated)
        {
            var goa = new GoTweenConfig()
                .floatProp("alpha", 0)
                .onComplete(FxHelper.Instance.RemoveFromContainer)
                .setEaseType(GoEaseType.ExpoIn);
            Go.to(label, 2, goa);

            var got = new GoTweenConfig()
                .floatProp("y", finalY)
                .setEaseType(GoEaseType.ExpoOut);
            Go.to(label, 2.25f, got);

            label.scale = 0;

            var gos = new GoTweenConfig()
                .floatProp("scale", 1f)
                .setEaseType(GoEaseType.ElasticOut);
            Go.to(label, 0.75f, gos);
        }

        return label;
    }

    //---

    public static void DeathImpact(GridTile tile, Vector2 dir)
    {
        // Turns dir by -90 degrees, (x, y) becoming (y, -x), then launches two attack paths along
        // that perpendicular in opposite directions. Example: dir (1, 0) gives paths along (0, -1)
        // and (0, 1), each scaled by 100.
        dir = new Vector2(dir.y, -dir.x);
        Main.instance.currentPage.AddChild
        (
            new AttackPath(AttackPath.Line(tile, dir * 100f, true), 5, AttackMotionStreakType.BloodParticles, null, null, 1f, dir)
        );
        Main.instance.currentPage.AddChild
        (
            new AttackPath(AttackPath.Line(tile, -dir * 100f, true), 5, AttackMotionStreakType.BloodParticles, null, null, 1f, -dir)
        );
    }

    public static void CharacterDizzy(FNode node)
    {
        var d = new DizzyStars(6);
        Main.instance.currentPage.AddChild(d);
        // Example: a tileSize of 100 gives a scale of 100 × 0.6 / 250 = 0.24. The stars follow the
        // node, offset 0.4 of a tile upward.
        d.scale = Config.tileSize * 0.6f / 250f;
        d.Start(250f, 0.8f, 0.15f, true, node, new Vector2(0f, Config.tileSize * 0.4f));
    }

    public static void TileExplode(FNode node)
    {
        var pos = node.LocalToGlobal(Vector2.zero);
        FxParticles.Dust(pos, 10, 10, 1);
    }

    public static void HealWave(FNode node)
    {
    	TileWave(Config.tileSize * 0.4f, 2, 8, 2, node.LocalToGlobal(Vector2.zero), new Color(0.4f, 0.5f, 1f)
            , Main.instance.currentPage, 0.8f, 2.7f);
    }

    /// <summary>
    /// Draws a closed octagon whose flat sides sit at ±dw and whose cut corners sit at ±dn, 0.7 of
    /// dw; size 40 gives dw 20 and dn 14. Both borders fade to transparent, and the bottom border
    /// also has its RGB halved. The shape then scales up and fades over duration.
    /// </summary>
    public static void TileWave(float size, float bottomWidth, float width, float topWidth, Vector2 pos, Color color, FContainer container, float duration, float scale)
    {
        var drawer = new FDrawingSprite("Futile_White");
        drawer.SetLineThickness(width);
        drawer.SetLineColor(color);
        drawer.PushTopBorder(topWidth , color.CloneWithNewAlpha(0f));
        drawer.PushBottomBorder(bottomWidth, color.CloneWithNewAlpha(0f) * 0.5f);

        float dw = size * 0.5f;
        float dn = dw * 0.7f;
        drawer.MoveTo(-dw, dn);
        drawer.LineTo(-dn, dw);
        drawer.LineTo(dn, dw);
        drawer.LineTo(dw, dn);
        drawer.LineTo(dw, -dn);
        drawer.LineTo(dn, -dw);
        drawer.LineTo(-dn, -dw);
        drawer.LineTo(-dw, -dn);
        drawer.Loop();

        drawer.SetPosition(pos);
        container.AddChild(drawer);

        var got = new GoTweenConfig()
            .floatProp("scale", scale)
            .floatProp("alpha", 0)
            .onComplete(FxHelper.Instance.RemoveFromContainer)
            .setEaseType(GoEaseType.ExpoOut);
        Go.to(drawer, duration, got);
    }

    //---

    public static void OverFlash(FSprite sprite, Color color, FContainer container, float duration, float scaleFactor)
    {
        // A new sprite with the same element is placed over the source by converting through
        // global space into the container. It is scaled by scaleFactor, drawn with an additive
        // shader in color, and faded out.
        var overSprite = new FSprite(sprite.element); 
        overSprite.scaleX = sprite.scaleX * scaleFactor;
        overSprite.scaleY = sprite.scaleY * scaleFactor;
        overSprite.SetPosition(container.GlobalToLocal(sprite.LocalToGlobal(Vector2.zero)));
        overSprite.shader = FShader.AdditiveColor;
        overSprite.color = color;
        container.AddChild(overSprite);
        var got = new GoTweenConfig()
            .floatProp("alpha", 0)
            .onComplete(FxHelper.Instance.RemoveFromContainer)
            .setEaseType(GoEaseType.ExpoOut);
        Go.to(overSprite, duration, got);
    }

    public static void FlashOver(FSprite overSprite, FContainer container, float duration)
    {
        // Unlike OverFlash, this uses the caller's sprite as given: it only adds the sprite and
        // fades it out.
        container.AddChild(overSprite);
        var gos = new GoTweenConfig()
            .floatProp("alpha", 0)
            .onComplete(FxHelper.Instance.RemoveFromContainer)
            .setEaseType(GoEaseType.ExpoOut);
        Go.to(overSprite, duration, gos);
    }
}

//---

public class MiniGrabsUtil
{
    /// <summary>
    /// All sprites from the latest go call share these fields: _toPosition is the target in
    /// _finalContainer's local space and _countDown counts the sprites still flying.
    /// </summary>
    protected FContainer _finalContainer;
    protected Action _incAction;
    protected Action _endAction;
    protected Vector2 _toPosition;
    protected int _countDown;
    
    public MiniGrabsUtil(FContainer finalContainer)
    {
        _finalContainer = finalContainer;
    }

    public void goGold(Vector2 globalFromPosition, Vector2 globalToPosition, int count, Action incAction, Action endAction = null)
    {
        go("piece", 16f, globalFromPosition, globalToPosition, count, incAction, endAction);
    }

    public void goImproveAttack(Vector2 globalFromPosition, Vector2 globalToPosition, int count, Action incAction, Action endAction = null)
    {
        go("improve_attack_active", 16f, globalFromPosition, globalToPosition, count, incAction, endAction);
    }

    public void goImproveLife(Vector2 globalFromPosition, Vector2 globalToPosition, int count, Action incAction, Action endAction = null)
    {
        go("coeur_active", 16f, globalFromPosition, globalToPosition, count, incAction, endAction);
    }

    //---

    public void go(string elementName, float width, Vector2 globalFromPosition, Vector2 globalToPosition, int count, Action incAction, Action endAction = null)
    {
        // State belongs to the instance, not to the call, so a new go call replaces the callbacks,
        // target and countdown for sprites still in flight.
        _incAction = incAction;
        _endAction = endAction;
        _toPosition = _finalContainer.GlobalToLocal(globalToPosition);
        _countDown = count;

        for (int i = 0; i < count; i++)
        {
            var node = new FShadowSprite(elementName, 6, -6);
            // The scale sets the texture's width to width; for example, a 64-wide texture at width
            // 16 gets 0.25.
            node.scale = width / node.textureRect.width;
            node.x = globalFromPosition.x;
            node.y = globalFromPosition.y;
            Main.instance.currentPage.AddChild(node);

            Vector2 dir;
            // The first sprite bursts straight up and the others go in random directions, 30 plus
            // up to 20 units out.
            if (i == 0)
            {
                dir = new Vector2(0, 1);
            }
            else
            {
                dir = RXRandom.Vector2Normalized();
            }
            dir = dir * (30 + RXRandom.Float(20));

            var got = new GoTweenConfig()
                    .floatProp("x", node.x + dir.x)
                    .floatProp("y", node.y + dir.y)
                    .onComplete(HandleMiniItemExplosed)
                    .setEaseType(GoEaseType.ExpoOut);
            Go.to(node, RXRandom.Range(0.4f, 0.6f), got);
        }
    }

    protected void HandleMiniItemExplosed(AbstractGoTween tween)
    {
        var node = ((tween as GoTween).target as FSprite);
        // The position is converted into _finalContainer space before reparenting, so the sprite
        // keeps its on-screen spot.
        var localFrom = _finalContainer.GlobalToLocal(node.GetPosition());
        var v = _toPosition - localFrom;
        // Flight time is 0.002 per unit of distance, clamped to 0.2..0.5: 50 units gives 0.2, 150
        // gives 0.3 and 400 gives 0.5.
        var sec = v.magnitude * 0.002f;
        if (sec < 0.2f)
        {
            sec = 0.2f;
        }
        else if (sec > 0.5f)
        {
            sec = 0.5f;
        }

        node.RemoveFromContainer();
        node.SetPosition(localFrom);
        _finalContainer.AddChild(node);

        var got = new GoTweenConfig()
                .floatProp("x", _toPosition.x)
                .floatProp("y", _toPosition.y)
                .onComplete(HandleMiniItemArrived)
                .setEaseType(GoEaseType.ExpoIn);
        Go.to(node, sec, got);
        tween.destroy();
    }

    protected void HandleMiniItemArrived(AbstractGoTween tween)
    {
        // incAction runs for every arrival, while endAction runs only when the countdown reaches
        // zero and one was given.
        _incAction.Invoke();
        var node = ((tween as GoTween).target as FSprite);
        node.RemoveFromContainer();
        tween.destroy();

        _countDown--;
        if (_countDown <= 0 && _endAction != null)
        {
            _endAction.Invoke();
        }
    }
}
