/*
 * A grid tile that owns one Character, with _type1 selecting the JSON character definition, its
 * asset and its background. It creates its character from JSON or from serialized data, and
 * decides whether it may merge or fight with neighbouring tiles during a swipe, using per-swipe
 * counters that ResetLineSwiping zeroes. Walls protection puts the character to sleep behind a
 * castle background and hides its status. Merging with a same-type character raises the type,
 * while CheckDowngrade lowers it as life falls. Item pickups change the character data and play
 * sounds; for type1 zero they also record session progress and request tutorials.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using ObjectDB = System.Collections.Generic.Dictionary<string, object>;


public class CharacterTile : GridTile {

	protected Character _character;
	/// <summary>
	/// The highest type1 this tile has reached. It is kept through merges and serialized.
	/// </summary>
	public int maxType1 = 0;
	/// <summary>
	/// Compared with the current hero index to pick background alpha: 1 when equal, 0.5 otherwise.
	/// </summary>
	public int param0 = (int)0;
	protected bool _wallsProtection;
	protected FSprite _wallsBg;
	/// <summary>
	/// -1 means unset. It is applied only when CreateViewHierarchy builds a new character.
	/// </summary>
	public int startWithRemainingLife = -1;
	/// <summary>
	/// Per-swipe counters, zeroed in ResetLineSwiping; _canMergeCount limits later merges in the
	/// same swipe.
	/// </summary>
	protected int _mergeCount;
	protected int _canMergeCount;
	protected int _canMergeNullCount;

    public CharacterTile(Grid grid, int r, int c) : base(grid, r, c) {
		this._type0 = TileType.Character;
		this.param0 = 0;
	}
	
	public Character character {
		get {
			return this._character;
		}
	}
	
	public CharacterData characterData {
		get {
			return this._character.characterData;
		}
	}
	
	public void OverwriteCharacterData(CharacterData data) {
		this._character.OverwriteCharacterData(data);
	}

	/// <summary>
	/// An existing character is kept and only re-attached to the tile. A protected tile gets no
	/// character background; its character sleeps instead.
	/// </summary>
	public void CreateViewHierarchy(JsonCharacter jsonCharacter) {
		this._type1 = jsonCharacter.id;
		this.maxType1 = Mathf.Max(this._type1, this.maxType1);
		if (this._character == null) {
			CharacterData characterData = new CharacterData(jsonCharacter);
			if (this.startWithRemainingLife >= 0) {
				characterData.remainingLife = this.startWithRemainingLife;
			}
			this._character = Character.GetNewCharacter(characterData, jsonCharacter.GetAsset(), this);
			characterData.character = this._character;
		}
		this.SetNode(this._character, this._character.width);
		if (!this._wallsProtection) {
			this.SetBg(new FSprite(jsonCharacter.GetBgAsset()), false);
		} else {
			this._character.SetSleep(true);
		}
	}
	
	override public void CreateViewHierarchy() {
        this.CreateViewHierarchy(Levels.Instance.GetCharacter(this._type1));
	}

	/// <summary>
	/// Writes format version 2 first, then type0, type1, param0, maxType1 and the character data.
	/// DeserializeSuite must read these in the same order.
	/// </summary>
	override public void SerializeSuite(BinaryWriter bw) {
		bw.Write((Int32)2);
		bw.Write((Int32)this._type0);
		bw.Write(this._type1);
		bw.Write(this.param0);
		bw.Write(this.maxType1);
		this.characterData.SerializeSuite(bw);
	}

	/// <summary>
	/// Unlike CreateViewHierarchy, this always takes a fresh character from GetNewCharacter.
	/// Version 0 data holds neither param0 nor maxType1; version 1 adds only maxType1.
	/// </summary>
	override public void DeserializeSuite(BinaryReader br, int version, bool init = true) {
		base.DeserializeSuite(br, version, init);
		JsonCharacter jsonCharacter = Levels.Instance.GetCharacter(this._type1);
		CharacterData characterData = new CharacterData(jsonCharacter);
        this._character = Character.GetNewCharacter(characterData, jsonCharacter.GetAsset(), this);
		characterData.character = this._character;
        if (version >= 2)
        {
            this.param0 = br.ReadInt32();
        }
        else
        {
            this.param0 = (int)0;
        }
        if (version >= 1) {
            this.maxType1 = br.ReadInt32();
        }
		this.characterData.DeserializeSuite(br);
		if (init) {
			this._character.UpdateStatus();
		}
	}
	
	override public void CleanBeforeExit() {
		base.CleanBeforeExit();
		if (this._character != null) {
			this._character.CleanBeforeExit();
		}
	}
	
	public bool wallsProtection {
		get {
			return this._wallsProtection;
		}
	}
	
	/// <summary>
	/// Does nothing when the state is unchanged. A delay of 0 updates the background right away
	/// with animation, a negative delay updates it right away without animation, and a positive
	/// delay runs the animated update later. Removing protection shows the fight frame for 1 s and
	/// shakes the character.
	/// </summary>
	public void SetWallsProtection(bool b, float delay = 0f) {
		if (this._wallsProtection != b) {
            if (this._type1 == 0)
            {
                if (b)
                {
                    FSoundManager.PlaySound("maleexhale0", 0.7f, false, false);
                }
                else
                {
                    FSoundManager.PlaySound("wakeup1", 0.9f, false, false);
                }
            }
			this._wallsProtection = b;
			if (delay <= 0f) {
				this.UpdateWallsProtection(delay == 0f);
			} else {
				Futile.instance.StartDelayedCallback(this.UpdateWallsProtectionAnimated, delay);
			}
			if (this._character != null) {
				if (this._character.status != null) {
					this._character.status.Off(b);
				}
				if (!b) {
					this._character.SetFightElement(1f);
					ShakeUtil.Go(this._character, 1f, 1f);
				}
			}
		}
	}

	public void ToggleWallsProtection() {
		this.SetWallsProtection(!this._wallsProtection, 0f);
	}
	
	protected void UpdateWallsProtectionAnimated() {
		this.UpdateWallsProtection(true);
	}

	/// <summary>
	/// The castle sprite is created once and scaled to the tile; with a tile size of 100 and a
	/// texture width of 200, both scales are 0.5.
	/// </summary>
	protected void UpdateWallsProtection(bool animated = true) {
		if (this._wallsProtection) {
			if (this._character != null) {
				this._character.SetSleep(true);
			}
			if (this._wallsBg == null) {
				this._wallsBg = new FSprite("bg_castle");
			}
			FSprite sprite = this._wallsBg;
			float grid = this._grid.tileSize;
			float val2 = grid / this._wallsBg.textureRect.width;
			sprite.scaleY = val2;
			sprite.scaleX = val2;
			this._wallsBg.alpha = (this.param0 == GenericProgressData.Instance.currentGameSession.currentHeroIndex) ? 1f : 0.5f;
			if (animated) {
				this.SetBgWithDelay(this._wallsBg);
			} else {
				this.SetBg(this._wallsBg, true);
			}
		} else {
			if (this._character != null) {
				this._character.SetSleep(false);
			}
			JsonCharacter jsonCharacter = Levels.Instance.GetCharacter(this._type1);
			FSprite newBg = new FSprite(jsonCharacter.GetBgAsset());
			newBg.alpha =  (this.param0 == GenericProgressData.Instance.currentGameSession.currentHeroIndex) ? 1f : 0.5f;
			if (animated) {
				this.SetBgWithDelay(newBg);
			} else {
				this.SetBg(newBg, true);
			}
			// Runs only when protection is being removed.
			ResetSpeed();
		}
	}

	/// <summary>
	/// The checks run in order. A null tile, an empty target, is always accepted and counted. After
	/// one accepted merge in the swipe, threes mode refuses any further merge and other modes
	/// refuse non-character tiles. A protected tile on either side refuses. Progress tiles are
	/// accepted. Characters merge only with the same non-zero type1.
	/// </summary>
	override public bool CanMergeOnTile(GridTile tile, bool justEntered = false) {
		if (this.mergedInTurn && Config.SWIPE_MODE_THREES) {
			return false;
		}
        CharacterTile characterTile = tile as CharacterTile;
        if (tile == null) {
            this._canMergeNullCount++;
			return true;
		}
		if (this._canMergeCount > 0) {
			if (Config.SWIPE_MODE_THREES) {
				return false;
			}
			if (characterTile == null) {
				return false;
			}
		}
		if (this._wallsProtection) {
			return false;
		}
		if (tile is ProgressTile) {
            this._canMergeCount++;
			return true;
		}
        if ((characterTile != null) && (this.type1 != 0) && (this.type1 == characterTile.type1))
        {
            if (characterTile._wallsProtection) {
				return false;
			}
            this._canMergeCount++;
            return true;
        }
        return false;
    }
    
	/// <summary>
	/// Neither tile may be protected. A fight happens when the two characters are not friends, or
	/// when this tile's type1 is zero, even against a friend.
	/// </summary>
	override public bool CanFightWithTile(GridTile tile) {
		if (this._wallsProtection) {
			return false;
		}
        CharacterTile characterTile = tile as CharacterTile;
		if (characterTile != null) {
			if (characterTile._wallsProtection) {
				return false;
			}
			if (!this.characterData.IsFriendWith(characterTile.characterData)) {
				return true;
			}
			if (this.type1 == 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Blood particles then spawn every frame until HandleRemovedFromStage unsubscribes.
	/// </summary>
	public void WillDie() {
		this._character.WillDie();
		Futile.instance.SignalUpdate += this.HandleDieUpdate;
	}
	
	protected void HandleDieUpdate() {
		FxParticles.Blood(GetPosition(), 1, Config.tileSize * 0.25f, 2f, 6f);
	}
	
	/// <summary>
	/// Flags the character so that it goes back to the pool when removed from the stage.
	/// </summary>
	override public void Bye() {
		if (this._character != null) {
			this._character.Bye();
		}
		base.Bye();
	}
	
	override public void HandleRemovedFromStage() {
		Futile.instance.SignalUpdate -= this.HandleDieUpdate;
		base.HandleRemovedFromStage();
	}
	
	override public void ResetLineSwiping(bool init = false) {
		base.ResetLineSwiping(init);
		this._mergeCount = 0;
		this._canMergeCount = 0;
        this._canMergeNullCount = 0;
	}
	
	override public void EndOfTurn() {
		base.StartOfTurn();
		this._character.characterData.EndOfTurn(1);
	}
	
	/// <summary>
	/// A progress tile applies its own effect and then refreshes the status. A character tile is
	/// marked as merged into this one and the type rises by one. Attack and defense take the higher
	/// of the two values; attack 3 and 5 gives 5. Max life comes from the new type, and remaining
	/// lives add up, so 4 and 6 give 10.
	/// </summary>
	override public void Merge(GridTile tile) {
		this.mergedInTurn = true;
		if (tile != null) {
			this._mergeCount++;
			ProgressTile progressTile = tile as ProgressTile;
			if (progressTile != null) {
				progressTile.MergeActionOnCharacter(this);
				this._character.UpdateStatusMerge(tile);
				this._character.UpdateStatus();
			} else {
				CharacterTile otherCharacterTile = tile as CharacterTile;

				if (otherCharacterTile != null) {
					tile.mergedIntoTile = this;

                    FSoundManager.PlaySound("skeletonmerge0");


                    this._type1++;
                    this.maxType1 = Mathf.Max(this._type1, this.maxType1);
                    this.maxType1 = Mathf.Max(this.maxType1, otherCharacterTile.maxType1);

                    JsonCharacter jsonCharacter = Levels.Instance.GetCharacter(this._type1);

                    this._character.ChangeElementName(jsonCharacter.GetAsset());

                    if (!this._wallsProtection)
                    {
                        SetBg(new FSprite(jsonCharacter.GetBgAsset()), false);
                    }

                    characterData.attack = System.Math.Max(characterData.attack, otherCharacterTile.characterData.attack);
                    characterData.defense = System.Math.Max(characterData.defense, otherCharacterTile.characterData.defense);
                    characterData.life = Levels.Instance.GetCharacter(this._type1).GetLife();
                    characterData.remainingLife += otherCharacterTile.characterData.remainingLife;
                    
					this._character.UpdateStatus();
				}
			}
		}
	}

	/// <summary>
	/// Each step lowers type1 by one and resets max life from that type's definition, then reads
	/// the ratio again. The loop stops once the ratio is above 0.5, or when GetCharacter returns
	/// null for the lower type.
	/// </summary>
	public void CheckDowngrade() {
		float lifeRatio = this.characterData.LifeRatio();
		while (lifeRatio <= 0.5f) {
			int newType1 = this._type1 - 1;
			JsonCharacter jsonCharacter = Levels.Instance.GetCharacter(newType1);
			if (jsonCharacter != null) {
				this._type1 = newType1;

                this._character.ChangeElementName(jsonCharacter.GetAsset());
                if (!this._wallsProtection)
                {
                    this.SetBg(new FSprite(jsonCharacter.GetBgAsset()), false);
                }
				this.characterData.life = Levels.Instance.GetCharacter(this._type1).GetLife();
				this._character.UpdateStatus();
				lifeRatio = this.characterData.LifeRatio();
			} else {
				break;
			}
		}
	}
	
	/// <summary>
	/// Only type1 zero records food in the session and the grid achievements.
	/// </summary>
	public void EatHeal(int val) {
		this._character.characterData.Heal(val);
		if (this._type1 == 0) {
			GenericProgressData.Instance.currentGameSession.PickFood((int)val);
			this._grid.FoodAchievement(val);
		}
	}
	
	/// <summary>
	/// Levels 0 to 4 add 1, 6, 15, 32 and 65 max life. From level 5 onward each extra level doubles
	/// the value and adds one, so level 5 gives 131 and level 6 gives 263. A negative level adds
	/// nothing and uses an effect score of 0.
	/// </summary>
	public void ImproveMaxLife(int level) {
		int val = 0;
        float score = 0f;
		if (level == 0) {
			val = 1;
            score = 0.25f;
        } else if (level == 1) {
			val = 6;
            score = 0.5f;
        } else if (level == 2) {
			val = 15;
            score = 0.8f;
        } else if (level == 3) {
			val = 32;
            score = 1f;
        } else if (level == 4) {
			val = 65;
            score = 1f;
        } else if (level >= 5) {
            val = 65;
			for (int i = 4; i < level; i++) {
				val *= 2;
				val += 1;
			}
            score = 1f;
		}
		this.characterData.life += val;
		this._character.UpdateStatus();
		this._character.status.MaxLifeImprovedFx(score);
	}
    
	/// <summary>
	/// ImproveAttackTo reports whether the attack rose. The sound tier is below 4, below 8, or
	/// higher. For type1 zero the session records the pickup even when the item is ignored.
	/// </summary>
	public void EatAttack(int val) {
		if (this._character.characterData.ImproveAttackTo(val)) {
			if (val < 4) {
				FSoundManager.PlaySound("daguedraw0");
			} else if (val < 8) {
				FSoundManager.PlaySound("smallsworddraw0");
			} else {
				FSoundManager.PlaySound("sworddraw0");
			}
            if (this._type1 == 0)
            {
                TutoManager.instance.RequestShowTutoEndOfTurn(TutoType.PickWeapon, this._character.status.attackLabel, 
						new Vector2(Config.tileSize * 0.10f, Config.tileSize * 0.16f), null, null, 20f);
            }
        } else {
			FSoundManager.PlaySound("trash0");
            if (this._type1 == 0)
            {
                TutoManager.instance.RequestShowTutoEndOfTurn(TutoType.ItemIgnored, null, 
						Vector2.zero, null, null, 50f);
            }
        }
		if (this._type1 == 0) {
			GenericProgressData.Instance.currentGameSession.PickWeapon(val);
			this._grid.WeaponAchievement(val);
		}
	}
	
	/// <summary>
	/// The same flow as EatAttack, but for defense with a single pickup sound.
	/// </summary>
	public void EatDefense(int val) {
		if (this._character.characterData.ImproveDefenseTo(val)) {
			FSoundManager.PlaySound("pickupshield0");
			if (this._type1 == 0) {
                TutoManager.instance.RequestShowTutoEndOfTurn(TutoType.PickShield, this._character.status.defenseLabel, 
						new Vector2(-Config.tileSize * 0.10f, Config.tileSize * 0.16f), null, null, 20f);
            }
        } else {
			FSoundManager.PlaySound("trash0");
			if (this._type1 == 0) {
                TutoManager.instance.RequestShowTutoEndOfTurn(TutoType.ItemIgnored, null, 
						Vector2.zero, null, null, 50f);
			}
		}
		if (this._type1 == 0) {
			GenericProgressData.Instance.currentGameSession.PickShield(val);
			this._grid.ShieldAchievement(val);
		}
	}
}
