/*
 * Shows a character's attack, defense and life values as labels, with attack and defense equipment
 * sprites and a health bar, over that character. Update reads the character's data, picks the
 * equipment sprite for each value, passes the element name to the character, sets the label text
 * and health ratio, and then asks for a layout. Layout places the labels in the corners and sets
 * attackPos and defensePos from the current size. MergingMove and UpdateMerge use those points as
 * targets when a merged tile flies into the status, so a layout pass must run before either of
 * them. When UpdateMerge's tween finishes, it calls Update again.
 */
using UnityEngine;

public class CharacterStatus : FLayoutContainer {

	public static float ATTACK_SCALE = 0.6f;
	public static float DEFENSE_SCALE = 0.6f;
	public static float XMARGIN = 5;
	public static float YMARGIN = 3;
	
	protected Character _character;
	
	private FSprite _attack, _defense;
	private HealthBar _healthBar;
	private FLabel _attackLabel, _defenseLabel, _lifeLabel;
	
	/// <summary>
	/// These are set only in Layout, from the current size, so they stay at zero until the first
	/// layout pass.
	/// </summary>
	public Vector2 attackPos, defensePos;

	/// <summary>
	/// These persist across MaxLifeImprovedFx runs, so the star direction keeps rotating from where
	/// the previous effect stopped.
	/// </summary>
	protected float maxLifeImprovedAngleFx = 0.0f;
	protected int maxLifeUmprovedFxTurn = 0;
	
	public CharacterStatus(Character character) {
		_character = character;
		
		_attack = new FSprite(AttackTile.ElementName(0));
		AddChild(_attack);
		_attack.isVisible = false;
		
		_defense = new FSprite(DefenseTile.ElementName(0));
		AddChild(_defense);
		_defense.isVisible = false;
		
		_healthBar = new HealthBar(2f, 2f, character.width * 0.5f, 4, 1.0f);
		AddChild(_healthBar);
		
		_attackLabel = new FLabel("gridfont96", string.Empty, Config.gridTextParams);
		_defenseLabel = new FLabel("gridfont96", string.Empty, Config.gridTextParams);
		_lifeLabel = new FLabel("gridfont96", string.Empty, Config.gridTextParams);
		// The three labels share the same font and a two-thirds scale, and Layout uses their
		// scaled text sizes to place them.
		_attackLabel.scale = _defenseLabel.scale = _lifeLabel.scale = 2.0f / 3.0f;
		AddChild(_attackLabel);
		AddChild(_defenseLabel);
		AddChild(_lifeLabel);
		_attackLabel.alpha = _defenseLabel.alpha = _lifeLabel.alpha = GridTile.OVERLAY_TEXT_ALPHA;
		
		_width = character.width;
		_height = character.height;
		
		// A character on a tile with walls protection starts with its labels fully transparent and
		// its health bar hidden.
		if (_character.tile.wallsProtection) {
			Off(true);
		}
	}
	
	public FLabel attackLabel {
		get { return _attackLabel; }
	}
	
	public FLabel defenseLabel {
		get { return _defenseLabel; }
	}
	
	public FLabel lifeLabel {
		get { return _lifeLabel; }
	}
	
	/// <summary>
	/// Rebinds this overlay to another character and sets visibility again; label text and sprites
	/// keep their old values until Update runs.
	/// </summary>
	public void Reuse(Character character)
	{
		_character = character;
		if (_character.tile.wallsProtection) {
			// Off(false) sets the label alpha to 1 rather than the overlay alpha that the
			// constructor uses.
			Off(true);
		}
		else {
			Off(false);
		}
	}
	
	public void Off(bool b)
	{
		_attackLabel.alpha = _defenseLabel.alpha = _lifeLabel.alpha = b ? 0.0f : 1.0f;
		_healthBar.isVisible = !b;
	}
	
	public void ShowShieldDamage(int count) {
		FlashUtil.FlashOverFollow(_defense, Color.white, Main.instance.currentPage.additiveShaderContainer, 0, 0.5f);
	}
	
	public void ShowAttackDamage(int count) {
		FlashUtil.FlashOverFollow(_attack, Color.white, Main.instance.currentPage.additiveShaderContainer, 0, 0.5f);
	}
	
	/// <summary>
	/// Each call moves the tile a quarter of the remaining distance toward its slot, so it is meant
	/// to be called once per frame until it returns true. For example, a tile at x 0 with a target
	/// at x 100 goes to 25, then 43.75, then 57.8.
	/// </summary>
	public bool MergingMove(GridTile tile) {
		Vector2 pos;
		float swidth = _width * 0.33f;
		float alpha = 0.0f;
		
		if (tile is DefenseTile) {
			pos = defensePos;
			alpha = 0.75f;
		}
		else if (tile is AttackTile) {
			pos = attackPos;
			alpha = 0.75f;
		}
		else {
			// Tiles that are neither defense nor attack head for the life label, and their alpha
			// fades toward 0.
			pos = _lifeLabel.GetPosition();
		}
		
		// The slot is converted through global space because the tile lives in its own container's
		// coordinates.
		Vector2 gpos = LocalToGlobal(pos);
		Vector2 target = tile.container.GlobalToLocal(gpos);
		
		tile.x = tile.x + (target.x - tile.x) * 0.25f;
		tile.y = tile.y + (target.y - tile.y) * 0.25f;
		// The tile's drawn width eases a quarter of the way toward one third of the status width,
		// and the scale is then recovered by dividing by the node width.
		float targetScale = tile.nodeWidth * tile.scale + (swidth - tile.nodeWidth * tile.scale) * 0.25f;
		tile.scale = targetScale / tile.nodeWidth;
		tile.alpha = tile.alpha + (alpha - tile.alpha) * 0.15f;
		
		// A squared distance under 4 means the tile is within 2 units of the target.
		if ((tile.GetPosition() - target).sqrMagnitude < 4.0f) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// With a width of 100, attackPos.x is -37, and the attack label's left edge sits at -50 plus
	/// XMARGIN, which is -45. Attack and defense sit along the bottom edge (negative y), and the
	/// life label sits at the top left.
	/// </summary>
	public override bool Layout () {
		_healthBar.y = _height * 0.5f - 3;
		attackPos.x = -_width * 0.37f;
		attackPos.y = -_height * 0.37f;
		defensePos.x = _width * 0.37f;
		defensePos.y = -_height * 0.37f;
		
		_attackLabel.x = -_width * 0.5f + _attackLabel.textRect.width * _attackLabel.scaleX * 0.5f + XMARGIN;
		_attackLabel.y = -_height * 0.5f + _attackLabel.textRect.height * _attackLabel.scaleY * 0.2f + YMARGIN;
		
		_defenseLabel.x = _width * 0.5f - _defenseLabel.textRect.width * _defenseLabel.scaleX * 0.5f - XMARGIN;
		_defenseLabel.y = -_height * 0.5f + _defenseLabel.textRect.height * _defenseLabel.scaleY * 0.2f + YMARGIN;
		
		_lifeLabel.x = -_width * 0.5f + _lifeLabel.textRect.width * _lifeLabel.scaleX * 0.5f + XMARGIN;
		_lifeLabel.y = _height * 0.5f - _lifeLabel.textRect.height * _lifeLabel.scaleY * 0.4f - YMARGIN;
		
		base.Layout ();
		return false;
	}
	
	public void CleanBeforeExit ()
	{
	}
	
	/// <summary>
	/// Copies the tile's sprite element into a new sprite at the same global position inside this
	/// container. It then tweens the copy for 0.1 s to its slot, shrinking it to one third of the
	/// width.
	/// </summary>
	public void UpdateMerge(GridTile tile) {
		Vector2 pos = tile.LocalToGlobal(Vector2.zero);
		FSprite node = new FSprite(((tile.node as FSprite).element));
		node.SetPosition(base.GlobalToLocal(pos));
		AddChild(node);
		
		Vector2 target;
		float swidth = _width * 0.33f;
		float alpha = 0.0f;
		
		if (tile is DefenseTile) {
			target = defensePos;
			alpha = 0.75f;
		}
		else if (tile is AttackTile) {
			target = attackPos;
			alpha = 0.75f;
		}
		else {
			target = _lifeLabel.GetPosition();
		}
		
		GoTweenConfig conf = new GoTweenConfig();
		conf.floatProp("x", target.x);
		conf.floatProp("y", target.y);
		conf.floatProp("scale", swidth / node.textureRect.width);
		conf.floatProp("alpha", alpha);
		conf.onComplete(HandleMergeAnimDone);
		
		Go.to(node, 0.1f, conf);
	}

	public void MaxLifeImprovedFx(float duration)
	{
		new NodeFollowAction(_lifeLabel).Start(HandleMaxLifeImprovedFxUpdate, duration);
	}

	static Color IMPROVED_LIFE_FX_COLOR = new Color(242.0f / 255.0f, 242.0f / 255.0f, 1.0f);
	static Color IMPROVED_LIFE_FX_COLOR_VARIANCE = new Color (0.2f, 0.2f, 0.2f);
	/// <summary>
	/// Only every fourth call emits a star; the first call emits at once because the counter starts
	/// at 0. Each star goes out at speed 40, at an angle 0.8 rad further on than the last one.
	/// </summary>
	protected void HandleMaxLifeImprovedFxUpdate(Vector2 pos)
	{
		maxLifeUmprovedFxTurn--;
		if (maxLifeUmprovedFxTurn <= 0)
		{
			var emitAngle = new Vector2(40.0f * Mathf.Cos(maxLifeImprovedAngleFx), 40.0f * Mathf.Sin(maxLifeImprovedAngleFx));
			FxParticles.Stars(pos, 1, 2.0f, IMPROVED_LIFE_FX_COLOR, IMPROVED_LIFE_FX_COLOR_VARIANCE, emitAngle, 0.75f, false);
			maxLifeImprovedAngleFx += 0.8f;
			maxLifeUmprovedFxTurn = 4;
		}//if
	}//function
	
	/// <summary>
	/// The temporary copy made in UpdateMerge is removed, and Update then shows the merged values.
	/// </summary>
	protected void HandleMergeAnimDone(AbstractGoTween tween) {
		((tween as GoTween).target as FSprite).RemoveFromContainer();
		Update();
	}
	
	public void Update() {
		int index;
		
		// An attack of 1 counts as no equipment, whatever the merge-value lookup would return.
		if (_character.characterData.attack == 1) {
			_attack.isVisible = false;
			_character.ResetHoleAttack();
		}
		else {
			index = ProgressTile.TypeFromMergeValue(_character.characterData.attack);
			// A negative index means the value matches no tile type, so the sprite is hidden and
			// the character's hole is reset.
			if (index < 0) {
				_attack.isVisible = false;
				_character.ResetHoleAttack();
			}
			else {
				_attack.isVisible = true;
				_attack.SetElementByName(AttackTile.ElementName(index) + "_eq");
				_character.SetHoleAttack(_attack.element.name);
			}
		}
		
		index = ProgressTile.TypeFromMergeValue(_character.characterData.defense);
		if (index < 0) {
			_defense.isVisible = false;
			_character.ResetHoleDefense();
		}
		else {
			_defense.isVisible = true;
			_defense.SetElementByName(DefenseTile.ElementName(index) + "_eq");
			_character.SetHoleDefense(_defense.element.name);
		}
		
		// Labels and the health bar are refreshed on every path, and SetNeedLayout then re-centres
		// them for the new text widths.
		_attackLabel.text = string.Empty + _character.characterData.attack;
		_defenseLabel.text = string.Empty + _character.characterData.defense;
		_lifeLabel.text = string.Empty + _character.characterData.remainingLife;
		_healthBar.percentage = _character.characterData.LifeRatio();
		
		SetNeedLayout(true);
		
	}
	
}
