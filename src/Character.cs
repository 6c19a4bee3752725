/*
 * Shows one character on the grid as a sprite plus a CharacterStatus child, and recycles these
 * nodes through a static pool. GetNewCharacter either builds a new one or calls Reuse on a pooled
 * one. Bye marks the node so that its removal from the stage stops any pending fight callback and
 * returns it to the pool. UpdateStatus picks the sprite frame: the fight frame while a delayed
 * callback is pending, otherwise a sleep or health frame chosen by life ratio, and it re-aligns
 * the hole shader whenever the frame changes. The damage methods forward counts to the status,
 * play sounds and sum hits that land close together into one floating label.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using ObjectDB = System.Collections.Generic.Dictionary<string, object>;


public class Character : FLayoutContainer, IBye {

	/// <summary>
	/// Shared by every character: Release stores instances here and GetNewCharacter takes them back
	/// out.
	/// </summary>
	public static ObjectPool<Character> pool = new ObjectPool<Character>(30, null);
	
	protected CharacterTile _tile;
	protected CharacterStatus _status;
	protected CharacterData _characterData;
	protected string _elementName;
	protected FSprite _sprite;
	protected FAtlasHolesShader _shader;
	protected FAtlasElement _fightElement;
	protected FDelayedCallback _fightingStateCallback;
	/// <summary>
	/// Filled by UpdateElements in index-suffix order; index 0 is the frame used at full life.
	/// </summary>
	protected List<FAtlasElement> _sleepHealthElements = new List<FAtlasElement>();
	protected List<FAtlasElement> _healthElements = new List<FAtlasElement>();
	private FGlowShader _glowShader;
	private FShader _additiveShader;
	/// <summary>
	/// Set by Bye and read on removal from the stage; only flagged instances go back to the pool.
	/// </summary>
	public bool willBeAbandonned = false;
	protected bool _sleep = false;

	public static Color DAMAGE_COLOR = new Color(1f, 0.3f, 0.2f);
	protected FLabel _damageLabel;
	/// <summary>
	/// Running total shown by _damageLabel; reset to zero when the label timer fires.
	/// </summary>
	protected int _currentDamageLabelCount;
	protected System.Threading.Timer _damageLabelTimer;

	public CharacterStatus status {
		get {
			return _status;
		}
	}
	public CharacterTile tile {
		get {
			return _tile;
		}
	}
	public CharacterData characterData {
		get {
			return _characterData;
		}
	}
	public FSprite sprite {
		get {
			return this._sprite;
		}
	}

	#region hole shader handling
	/// <summary>
	/// The mask element is the given name with "msk" appended, paired with the current frame. Hole
	/// 0 holds the attack and hole 1 the defense.
	/// </summary>
	public void SetHoleAttack(string elementName) {
        _shader.SetHole0(Futile.atlasManager.GetElementWithName(elementName + "msk"), this._sprite.element);
	}

	public void ResetHoleAttack() {
        _shader.ResetHole0();
	}

	public void SetHoleDefense(string elementName) {
        _shader.SetHole1(Futile.atlasManager.GetElementWithName(elementName + "msk"), this._sprite.element);
	}

	public void ResetHoleDefense() {
        _shader.ResetHole1();
	}

	/// <summary>
	/// Called after each frame change, so both holes follow the element now on screen.
	/// </summary>
	public void UpdateToDig() {
        _shader.UpdateToDig0(_sprite.element);
        _shader.UpdateToDig1(_sprite.element);
	}

	public void WillDie() {
        this.ResetHoleDefense();
		this.ResetHoleAttack();
	}
	#endregion hole shader handling
	
	/// <summary>
	/// Tweens are killed first so nothing left over from the previous owner keeps moving this node.
	/// The sprite is set to the first health frame before its size is read, so width and height
	/// match that frame.
	/// </summary>
	public void Reuse(CharacterData data, string elementName, GridTile tile) {
		this.willBeAbandonned = false;
		Go.killAllTweensWithTarget(this._sprite);
		Go.killAllTweensWithTarget(this);
		this.SetSleep(false);
		this._characterData = data;
		ChangeElementName(elementName);
		this._tile = tile as CharacterTile;
        this._sprite.element = this._healthElements[0];
		this._sprite.rotation = 0;
		this._width = this._sprite.textureRect.width;
		this._height = this._sprite.textureRect.height;
		this._status.Reuse(this);
		this._status.alpha = 1f;
		// Glow or Additive left on by the previous owner: the hole shader and the status come back.
		this._sprite.shader = this._shader;
		this._status.isVisible = true;
		this.UpdateStatus();
	}

	/// <summary>
	/// Falls back to the constructor when the pool returns null.
	/// </summary>
	public static Character GetNewCharacter(CharacterData data, string elementName, GridTile tile) {
		Character newCharater = Character.pool.New();
		
		if (newCharater == null) {
			newCharater = new Character(data, elementName, tile);
		} else {
			newCharater.Reuse(data, elementName, tile);
		}
		
		return newCharater;
	}
	
	public void Release() {
		if (Character.pool != null) {
			Character.pool.StoreAvailable(this);
		}
	}
	
	/// <summary>
	/// UpdateElements must run before the sprite is made, because the sprite starts on the first
	/// health element. The atlas therefore needs at least one of the name's health frames or the
	/// bare name.
	/// </summary>
	public Character(CharacterData data, string elementName, GridTile tile) {
		_characterData = data;
		_elementName = elementName;
		UpdateElements();
		_tile = tile as CharacterTile;
        _sprite = new FSprite(_healthElements[0]);
        _shader = new FAtlasHolesShader();
        _sprite.shader = _shader;
		AddChild(_sprite);
		this._width = _sprite.textureRect.width;
		this._height = _sprite.textureRect.height;
		this._status = new CharacterStatus(this);
		AddChild(_status);
		UpdateStatus();
	}
	
	public override bool Layout() {
		base.Layout();
		return false;
	}

	/// <summary>
	/// Probes name_health0, name_health1 and so on, stopping at the first missing index. For
	/// example, if "orc_health0" to "orc_health2" exist, three frames are loaded. A lookup that
	/// throws FutileException counts as missing, the same as null.
	/// </summary>
	protected void UpdateElements() {
		this._healthElements.Clear();
		FAtlasElement e;
		int ind = 0;
		this._healthElements.Clear();
		while (true) {
			string elementName = this._elementName + "_health" + ind;
			try {
				e = Futile.atlasManager.GetElementWithName(elementName);
			} catch (FutileException) {
				e = null;
			}
			if (e != null) {
				this._healthElements.Add(e);
			} else {
				break;
			}
			ind++;
		}
		// With no indexed frames, the bare element name serves as the only health frame.
		if (this._healthElements.Count == 0) {
			try {
				e = Futile.atlasManager.GetElementWithName(this._elementName);
			} catch (FutileException) {
				e = null;
			}
			if (e != null) {
				this._healthElements.Add(e);
			}
		}
		ind = 0;
		this._sleepHealthElements.Clear();
		while (true) {
			string elementName = this._elementName + "_sleep_health" + ind;
			try {
				e = Futile.atlasManager.GetElementWithName(elementName);
			} catch (FutileException) {
				e = null;
			}
			if (e != null) {
				this._sleepHealthElements.Add(e);
			} else {
				break;
			}
			ind++;
		}
		// With no indexed sleep frames, "_sleep" is tried. An empty sleep list makes UpdateStatus
		// use the health frames even while sleeping.
		if (this._sleepHealthElements.Count == 0) {
			try {
				e = Futile.atlasManager.GetElementWithName(this._elementName + "_sleep");
			} catch (FutileException) {
				e = null;
			}
			if (e != null) {
				this._sleepHealthElements.Add(e);
			}
		}
		// The fight frame is optional; when it is null, SetFightElement does nothing.
		this._fightElement = null;
		try {
			this._fightElement = Futile.atlasManager.GetElementWithName(this._elementName + "_fight");
		} catch (FutileException) {
			this._fightElement = null;
		}
	}

	/// <summary>
	/// Element lists are rebuilt only when the name actually changes.
	/// </summary>
	public void ChangeElementName(string elementName) {
		if (!elementName.Equals(this._elementName)) {
			this._elementName = elementName;
			UpdateElements();
		}
	}

	protected void ResetFightState() {
		if (this._fightingStateCallback != null) {
			Futile.instance.StopDelayedCall(this._fightingStateCallback);
			this._fightingStateCallback = null;
		}
	}

	/// <summary>
	/// The glow shader is created once and then kept. The status is hidden while the glow is on,
	/// and turning it off restores the hole shader.
	/// </summary>
	public void Glow(bool on) {
		if (this._glowShader == null) {
			this._glowShader = new FGlowShader(0.01f, new Color(1f, 0.7f, 0.5f, 0f));
		}
		if (on) {
			this._status.isVisible = false;
			this._sprite.shader = this._glowShader;
		} else {
			this._status.isVisible = true;
			this._sprite.shader = this._shader;
		}
	}
	
	public void Additive(bool on) {
		if (this._additiveShader == null) {
			this._additiveShader = FShader.AdditiveColor;
		}
		if (on) {
			this._status.isVisible = false;
			this._sprite.shader = this._additiveShader;
		} else {
			this._status.isVisible = true;
			this._sprite.shader = this._shader;
		}
	}

	public void Bye() {
		this.willBeAbandonned = true;
	}
	
	/// <summary>
	/// Characters that were not flagged by Bye stay out of the pool, so they can be added to the
	/// stage again.
	/// </summary>
	public override void HandleRemovedFromStage() {
		if (this.willBeAbandonned) {
			ResetFightState();
			Release();
		}
		base.HandleRemovedFromStage();
	}
	
	/// <summary>
	/// The fight frame shows only when the character would be on the first health frame, or has a
	/// single health frame. With four frames, a life ratio of 0.8 gives floor(0.2*4)=0, so the
	/// frame shows; a ratio of 0.7 gives floor(1.2)=1, so it does not.
	/// </summary>
	public void SetFightElement(float duration = 0.5f) {
		if (this._fightElement != null) {
            bool full = true;
			if (this._healthElements.Count > 1) {
				float lifeRatio = this._characterData.LifeRatio();
				int ind = Mathf.FloorToInt((1f - lifeRatio) * this._healthElements.Count);
				if (ind >= this._healthElements.Count - 1) {
					ind = this._healthElements.Count - 1;
				}
				if (ind > 0) {
					full = false;
				}
			}
			if (full) {
				// While this callback is pending, UpdateStatus prefers the fight frame;
				// HandleFightStateOver clears it and restores the health frame. A callback still
				// pending from an earlier hit is stopped, so the frame lasts from the last hit.
				ResetFightState();
				this._fightingStateCallback = Futile.instance.StartDelayedCallback(this.HandleFightStateOver, duration);
				this.UpdateStatus();
			}
		}
	}
	
	protected void HandleFightStateOver() {
		// The field is cleared before UpdateStatus runs, so the frame falls back to sleep or
		// health.
		this._fightingStateCallback = null;
		this.UpdateStatus();
	}
	
	/// <summary>
	/// The frame is refreshed only when the sleep state actually changes.
	/// </summary>
	public void SetSleep(bool b) {
		if (b != this._sleep) {
			this._sleep = b;
			this.UpdateStatus();
		}
	}
	
	public bool MergingMove(GridTile tile) {
		return this._status.MergingMove(tile);
	}
	
	public void UpdateStatusMerge(GridTile tile) {
		this._status.UpdateMerge(tile);
	}

    /// <summary>
    /// The sound tier depends on the defense value before the hit: above 4, 3 to 4, or 2 and below.
    /// No sound plays when count is zero.
    /// </summary>
    public void ShowShieldDamage(int count, int enemyDefenseBefore)
    {
        this._status.ShowShieldDamage(count);
        if (count > 0)
        {
            if (enemyDefenseBefore > 4)
            {
                FSoundManager.PlaySound("metalmetalhit0");
            }
            else if (enemyDefenseBefore > 2)
            {
                FSoundManager.PlaySound("metalwoodhit1");
            }
            else
            {
                FSoundManager.PlaySound("metalwoodhit2");
            }
        }
    }

    public void ShowAttackDamage(int count)
    {
		this._status.ShowAttackDamage(count);
	}
	
	/// <summary>
	/// The red flash and the label show even for a zero count; only the pain sound needs a positive
	/// count, and the tile's type1 picks that sound.
	/// </summary>
	public void ShowLifeDamage(int count) {
		FlashUtil.FlashOverFollow(_sprite, Color.red, Main.instance.currentPage.additiveShaderContainer, 0f, 0.5f);
		ShowDamageLabel(count);
		if (count > 0) {
            if (this.tile.type1 == 0)
            {
                FSoundManager.PlaySound("malepain0");
            }
            else
            {
                FSoundManager.PlaySound("skeletonhit0");
            }
		}
	}

	/// <summary>
	/// Hits landing within 500 ms of the label's creation add to the same label; hits of 3 then 2
	/// show "-3" and then "-5". The timer fires once, because its period is -1.
	/// </summary>
	protected void ShowDamageLabel(int count) {
		// The timer clears these fields on a thread-pool thread: both sides hold the lock.
		lock (this) {
			if (this._damageLabel != null) {
				this._currentDamageLabelCount += count;
				this._damageLabel.text = "-" + this._currentDamageLabelCount;
			} else {
				this._currentDamageLabelCount = count;
				Vector2 pos = LocalToGlobal(Vector2.zero);
				this._damageLabel = FxGameUtils.TextNote("-" + this._currentDamageLabelCount, pos, DAMAGE_COLOR);
				this._damageLabelTimer = new System.Threading.Timer(obj => {
					lock (this) {
						this._damageLabelTimer.Dispose();
						this._damageLabelTimer = null;
						this._damageLabel = null;
						this._currentDamageLabelCount = 0;
					}
				}, null, 500, -1);
			}
		}
    }
	
	/// <summary>
	/// UpdateStatus is not called here, so the frame keeps showing the old data until the next
	/// update.
	/// </summary>
	public void OverwriteCharacterData(CharacterData data) {
		this._characterData = data;
    }
	
	public void CleanBeforeExit() {
		ResetFightState();
		this._status.CleanBeforeExit();
	}
	
	/// <summary>
	/// The fight frame wins over sleep, and sleep wins over health. With five health frames and a
	/// life ratio of 0.1, floor(0.9*5)=4, which is the last frame; a ratio of 0 gives 5, which is
	/// clamped to 4.
	/// </summary>
	public void UpdateStatus() {
        FAtlasElement element = null;
		if (this._fightingStateCallback != null) {
			element = this._fightElement;
        } else if (this._sleep && this._sleepHealthElements.Count > 0) {
			if (this._sleepHealthElements.Count > 1) {
				float lifeRatio = this._characterData.LifeRatio();
				int ind = Mathf.FloorToInt((1f - lifeRatio) * this._sleepHealthElements.Count);
				if (ind >= this._sleepHealthElements.Count - 1) {
					ind = this._sleepHealthElements.Count - 1;
				}
				element = this._sleepHealthElements[ind];
			} else {
				element = this._sleepHealthElements[0];
			}
		} else if (this._healthElements.Count > 1) {
			float lifeRatio = this._characterData.LifeRatio();
			int ind = Mathf.FloorToInt((1f - lifeRatio) * this._healthElements.Count);
			if (ind >= this._healthElements.Count - 1) {
				ind = this._healthElements.Count - 1;
			}
			element = this._healthElements[ind];
		} else {
			element = this._healthElements[0];
		}
		// The shader is re-aligned only when the frame actually changes; the status is refreshed
		// every time.
		if (this._sprite.element != element) {
            _sprite.element = element;
            UpdateToDig();
		}
		this._status.Update();
	}
}
