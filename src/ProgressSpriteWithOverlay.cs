/*
 * Lays out one label inside a box of the given width and height, anchored to one of three corners.
 * Changing the text marks the layout dirty so Layout repositions the label.
 */
using UnityEngine;

public class ProgressSpriteWithOverlay : FLayoutContainer
{
	static public float XMARGIN = 5;

	protected FSprite _sprite;
	FLabel _label0;

	protected NodeAlign _alignLabel0;

	public ProgressSpriteWithOverlay(float width, float height , 
	                                NodeAlign alignLabel0 , string label0Text)
	{
		_alignLabel0 = alignLabel0;

        _label0 = new FLabel("gridfont96" , "" , Config.gridTextParams);
        _label0.scale = 0.85f;
        _label0.alpha = GridTile.OVERLAY_TEXT_ALPHA;
        AddChild(_label0);

		_width = width;
		_height = height;

        SetLabel0Text(label0Text);
	}

	public FSprite sprite
	{
		get { return _sprite; }
	}

	public void SetLabel0Text(string t)
	{
		_label0.text = t;
		SetNeedLayout(true);
	}

	/// <summary>
	/// For BOTTOM_LEFT the label's center sits half its scaled width plus XMARGIN from the left
	/// edge, so its left side is 5 units in, and a quarter of its scaled height above the bottom
	/// edge. Other alignments leave the label where it is.
	/// </summary>
	public override bool Layout()
	{
		if(_alignLabel0 == NodeAlign.BOTTOM_LEFT)
		{
			_label0.x = -_width * 0.5f + _label0.textRect.width * _label0.scaleX * 0.5f + XMARGIN;
            _label0.y = -_height * 0.5f + _label0.textRect.height * _label0.scaleY * 0.25f;
		}
        else if(_alignLabel0 == NodeAlign.BOTTOM_RIGHT)
        {
            _label0.x = _width * 0.5f - _label0.textRect.width* _label0.scaleX * 0.5f - XMARGIN;
            _label0.y = -_height * 0.5f + _label0.textRect.height * _label0.scaleY * 0.25f;
        }
        else if(_alignLabel0 == NodeAlign.TOP_LEFT)
        {
            _label0.x = -_width * 0.5f + _label0.textRect.width * _label0.scaleX * 0.5f + XMARGIN;
            _label0.y = _height * 0.5f - _label0.textRect.height * _label0.scaleY * 0.4f;
        }

		base.Layout();

		return false;
	}

	public void CleanBeforeExit()
	{
		
	}
}
