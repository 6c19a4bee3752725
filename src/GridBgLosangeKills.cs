/// <summary>
/// Shows the kill count as a large label inside the diamond badge. The icon sprite is scaled to
/// zero, so only the text shows, and SetKills rewrites that text as a number string.
/// </summary>
public class GridBgLosangeKills : GridBgLosange
{
	private FIconAndLabel _kills;

	protected GoTween _splitRatioAnim;

	public GridBgLosangeKills(GridBg gridBg)
		: base(gridBg)
	{
		FSprite fSprite = new FSprite("holecircle");
		fSprite.scale = 0f;
		this._kills = new FIconAndLabel(fSprite, 1f, new FLabel("gridfont96", "0", Config.gridTextParams), 0.75f, 0.375f, this._width * 0.4f);
		this._kills.y = -this._kills.height * 0.075f;
		base.AddChild(this._kills);
	}

	protected void HandleSplitRatioAnimDone(AbstractGoTween tween)
	{
		this._splitRatioAnim = null;
	}

	public void SetKills(int k)
	{
		this._kills.text = k + string.Empty;
	}
}
