using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Content of the diamond menu that PageGame lays over its "losange_menu" sprite: from top to
/// bottom a "Best score!" mark (when asked), a column of nodes above the text (up items), the
/// pseudo-HTML text, and a column below it (down items), all centred. The diamond's diagonals are
/// vertical and horizontal and measure diagonalSize; the content is scaled down until every item
/// fits inside the diamond.
/// </summary>
public class LosangePopup : FContainer
{
	/// <summary>
	/// Wrap width of the text, as a part of the diagonal.
	/// </summary>
	public static float TEXT_WIDTH_RATIO = 0.6f;
	/// <summary>
	/// Part of the half diagonal that the content may reach, leaving a rim inside the diamond.
	/// </summary>
	public static float FILL_RATIO = 0.9f;
	public static float ITEMS_MARGIN = 4f;
	public static float GROUPS_MARGIN = 10f;
	public static Color BEST_SCORE_COLOR = new Color(1f, 0.85f, 0.3f);

	protected float _diagonalSize;
	protected string _html;
	protected bool _bestScore;
	protected List<FNode> _upItems;
	protected List<FNode> _downItems;

	protected FContainer _content;
	protected FPseudoHtmlText _text;
	protected FLabel _bestScoreLabel;

	/// <summary>
	/// width is the first diagonal size. html may be null or empty for a menu of buttons only, and
	/// either list may be null.
	/// </summary>
	public LosangePopup(float width, string html, List<FNode> upItems, List<FNode> downItems, bool bestScore)
	{
		_html = html;
		_bestScore = bestScore;
		_upItems = upItems != null ? upItems : new List<FNode>();
		_downItems = downItems != null ? downItems : new List<FNode>();

		_content = new FContainer();
		AddChild(_content);

		if (_bestScore)
		{
			_bestScoreLabel = new FLabel("Atlases/menus0_trajan", "Best score!", Config.bigTextParams);
			_bestScoreLabel.color = BEST_SCORE_COLOR;
			_content.AddChild(_bestScoreLabel);
		}

		foreach (FNode node in _upItems)
		{
			_content.AddChild(node);
		}

		if (!string.IsNullOrEmpty(_html))
		{
			_text = new FPseudoHtmlText("Atlases/menus0_helvetica48", _html, Config.pseudoHtmlTextParams, width * TEXT_WIDTH_RATIO, PseudoHtmlTextAlign.Center, 1f, null);
			_content.AddChild(_text);
		}

		foreach (FNode node in _downItems)
		{
			_content.AddChild(node);
		}

		diagonalSize = width;
	}

	/// <summary>
	/// Unscaled width of the diamond, equal to its diagonal.
	/// </summary>
	public float width
	{
		get { return _diagonalSize; }
	}

	/// <summary>
	/// Length of the diamond's diagonals at scale 1. Setting it lays the content out again.
	/// </summary>
	public float diagonalSize
	{
		get { return _diagonalSize; }
		set
		{
			_diagonalSize = value;
			Layout();
		}
	}

	protected void Layout()
	{
		if (_text != null)
		{
			_text.SetMaxWidth(_diagonalSize * TEXT_WIDTH_RATIO);
		}

		// Items in order from the top, each with the gap above it.
		List<FNode> nodes = new List<FNode>();
		List<float> gaps = new List<float>();
		AddGroup(nodes, gaps, _bestScoreLabel != null ? new List<FNode>() { _bestScoreLabel } : null);
		AddGroup(nodes, gaps, _upItems);
		AddGroup(nodes, gaps, _text != null ? new List<FNode>() { _text } : null);
		AddGroup(nodes, gaps, _downItems);

		float total = 0f;
		for (int i = 0; i < nodes.Count; i++)
		{
			total += gaps[i] + NodeSize(nodes[i]).y;
		}

		// Stacked downward from half the total height, so the whole column is centred on 0.
		float y = total * 0.5f;
		for (int i = 0; i < nodes.Count; i++)
		{
			float h = NodeSize(nodes[i]).y;
			y -= gaps[i];
			nodes[i].x = 0f;
			nodes[i].y = y - h * 0.5f;
			y -= h;
		}

		// Inside the diamond |x| + |y| <= diagonalSize / 2, so an item fits when the distance of
		// its centre to 0 plus its half height and half width stays within that.
		float scale = 1f;
		float limit = _diagonalSize * 0.5f * FILL_RATIO;
		foreach (FNode node in nodes)
		{
			Vector2 size = NodeSize(node);
			float extent = Mathf.Abs(node.y) + size.y * 0.5f + size.x * 0.5f;
			if (extent > 0f && extent * scale > limit)
			{
				scale = limit / extent;
			}
		}
		_content.scale = scale;
	}

	/// <summary>
	/// Adds a non-empty group; its first item is GROUPS_MARGIN below the previous group, the
	/// others ITEMS_MARGIN below the item before.
	/// </summary>
	protected void AddGroup(List<FNode> nodes, List<float> gaps, List<FNode> group)
	{
		if (group == null)
		{
			return;
		}
		for (int i = 0; i < group.Count; i++)
		{
			if (nodes.Count == 0)
			{
				gaps.Add(0f);
			}
			else
			{
				gaps.Add(i == 0 ? GROUPS_MARGIN : ITEMS_MARGIN);
			}
			nodes.Add(group[i]);
		}
	}

	/// <summary>
	/// Size of an item as shown in the content, scale included: menu buttons (FSliceButton), the
	/// text and the mark; nodes of other kinds count as 0.
	/// </summary>
	protected static Vector2 NodeSize(FNode node)
	{
		FSliceButton sliceButton = node as FSliceButton;
		if (sliceButton != null)
		{
			return new Vector2(sliceButton.width * sliceButton.scaleX, sliceButton.height * sliceButton.scaleY);
		}
		FPseudoHtmlText text = node as FPseudoHtmlText;
		if (text != null)
		{
			return new Vector2(text.width * text.scaleX, text.height * text.scaleY);
		}
		FLabel label = node as FLabel;
		if (label != null)
		{
			return new Vector2(label.textRect.width * label.scaleX, label.textRect.height * label.scaleY);
		}
		return Vector2.zero;
	}
}
