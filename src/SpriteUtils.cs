using System;
using UnityEngine;

public static class SpriteUtils
{
    /// <summary>
    /// Scales the sprite evenly to the largest size that fits in the rect (in its container's
    /// space) and centres it there.
    /// </summary>
    public static void Fit(FSprite sprite, Rect rect)
    {
        Rect textureRect = sprite.textureRect;
        if (textureRect.width <= 0f || textureRect.height <= 0f)
        {
            return;
        }
        float scale = Math.Min(rect.width / textureRect.width, rect.height / textureRect.height);
        sprite.scale = scale;
        sprite.x = rect.x + rect.width * 0.5f - (textureRect.x + textureRect.width * 0.5f) * scale;
        sprite.y = rect.y + rect.height * 0.5f - (textureRect.y + textureRect.height * 0.5f) * scale;
    }
}
