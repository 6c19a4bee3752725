using System;
using System.Collections.Generic;
using UnityEngine;

// Scrolling background that simulates endless scrolling with randomly picked elements.
// Several of them can move at different speeds using the scroll ratio.
public class FEndlessScroll : FBaseContainer
{
    /*
    The scrolling is endless in a way that the view will always output something:
    - New sprites are added on the right as soon as the rightmost one enters the view.
    - The leftmost sprite is removed once it is out of the view on the left.
    - Margins (marginMin/Max) and scaling (scaleMin/Max) are picked randomly for each new sprite.
      Their origin are the middle of the sprites.
    */
    protected float _size;
    /// <summary>
    /// Scales every scroll delta. With a ratio of 0.5, a scroll of 10 moves sprites by 5.
    /// </summary>
    protected float _scrollRatio;
    protected List<string> _elements;
    private float _marginMin;
    private float _marginMax;
    private float _scaleMin;
    private float _scaleMax;

    protected List<FSprite> _sprites;

    protected Color _tint = Color.white;

    public FEndlessScroll(float scrollRatio, float size, List<string> elements, float marginMin, float marginMax, float scaleMin, float scaleMax)
    {
        _marginMin = marginMin;
        _marginMax = marginMax;
        _scaleMin = scaleMin;
        _scaleMax = scaleMax;

        _scrollRatio = scrollRatio;
        _size = size;
        _elements = elements;
        // The view spans -_size/2 to _size/2 around the container origin. The first sprite starts
        // just beyond the right edge.
        _sprites = new List<FSprite>();

        // Init with one sprite on the right
        AddNewSprite(_size * 0.5f);
    }

    #region Accessors

    public Color tint
    {
        get
        {
            return _tint;
        }
        set
        {
            _tint = value;
            // Applied to existing sprites here and to new ones in NewRandomSprite.
            foreach (FSprite sprite in _sprites)
            {
                sprite.color = _tint;
            }
        }
    }

    #endregion

    #region Public methods

    public void Resize(float size)
    {
        _size = size;
    }

    public void Scroll(float addX)
    {
        addX *= _scrollRatio;

        if (_sprites.Count > 0)
        {
            // Scrolling relatively to last position
            foreach (FSprite sprite in _sprites)
            {
                sprite.x -= addX;
            }

            // Adding sprite on the right when the rightest is not out anymore
            FSprite rightest = _sprites[_sprites.Count - 1];

            // At most one sprite is added and one removed per call. A step longer than a sprite
            // plus its margin leaves gaps until later calls catch up.
            if (SpriteInRight(rightest))
            {
                // The next sprite starts at the right edge of the rightmost one, plus a random
                // margin.
                AddNewSprite(rightest.x + rightest.textureRect.width * 0.5f * rightest.scale);
            }

            // Removing the first sprite leftmost if it's out of the screen
            FSprite leftest = _sprites[0];

            if (SpriteOutLeft(leftest))
            {
                leftest.RemoveFromContainer();
                // The list stays ordered left to right because new sprites are always appended to
                // the right.
                _sprites.RemoveAt(0);
            }
        }
    }

    #endregion

    #region Protected methods

    protected void AddNewSprite(float limitX)
    {
        FSprite newSprite = NewRandomSprite();
        AddChild(newSprite);
        _sprites.Add(newSprite);
        // Puts the scaled sprite's bottom at y = 0 with the default centred anchor.
        newSprite.y = newSprite.textureRect.height * 0.5f * newSprite.scale;
        var dmargin = RXRandom.Range(_marginMin, _marginMax);
        newSprite.x = limitX + dmargin + newSprite.textureRect.width * 0.5f * newSprite.scale;
        // A negative margin can still leave the sprite inside the view. It is then pushed so its
        // left edge sits on the view's right edge.
        if (SpriteInRight(newSprite))
        {
            // Put it right instead, just outside the view
            newSprite.x = newSprite.textureRect.width * 0.5f * newSprite.scale + _size * 0.5f;
        }
    }

    protected bool SpriteOutLeft(FSprite sprite)
    {
        // True once the scaled right edge has passed the view's left edge.
        if (sprite.x + sprite.textureRect.width * 0.5f * sprite.scale < -_size * 0.5f)
        {
            return true;
        }
        return false;
    }

    protected bool SpriteInRight(FSprite sprite)
    {
        // True once the scaled left edge has crossed into the view from the right.
        if (sprite.x - sprite.textureRect.width * 0.5f * sprite.scale < _size * 0.5f)
        {
            return true;
        }
        return false;
    }

    protected FSprite NewRandomSprite()
    {
        string element = RXRandom.AnyItem(_elements);
        FSprite sprite = new FSprite(element);
        sprite.scale = RXRandom.Range(_scaleMin, _scaleMax);
        sprite.color = _tint;
        return sprite;
    }

    #endregion
}
