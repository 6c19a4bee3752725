/*
 * Holds the combat state of one board character: attack, defense, life and two skill lists.
 * Permanent skills come from JSON or explicit adds, and temporary ones count down each turn.
 * AttackEnemy and LifeDecrease change the numbers, while ShowDamageLabel and ShowHealLabel merge
 * repeated hits into one floating label that a 500 ms one-shot timer releases. Skill lookups
 * search temporary skills before permanent ones, except SkillRemainingRatio, which checks
 * permanent first. SerializeSuite and DeserializeSuite use the same field order, and Clone copies
 * a character by running one into the other through a memory stream.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Threading;
using System.IO;

/// <summary>
/// A skill tag with one float parameter; param0 stays -1 when no parameter is given.
/// </summary>
public class Skill
{
	public CharacterDataSkills skill;
	public float param0 = -1;
	
	public Skill() {}
	public Skill(CharacterDataSkills s) { skill=s; }
	
	/// <summary>
	/// Writes a version marker of 0, then the skill as an int and param0 widened to double;
	/// DeserializeSuite reads the same three values in this order.
	/// </summary>
	public virtual void SerializeSuite(BinaryWriter bw)
	{
		bw.Write(0);
		bw.Write((int)skill );
		bw.Write((double)param0);
	}
	
	public virtual void DeserializeSuite(BinaryReader br)
	{
		// The version is read only to keep the stream aligned; nothing branches on it.
		int version = br.ReadInt32();
		skill = (CharacterDataSkills)br.ReadInt32();
		param0 = (float)br.ReadDouble();
	}
	
}


/// <summary>
/// A skill that expires: EndOfTurn lowers remainingTurns and drops the skill once it goes below
/// zero, so a skill at 0 still lasts through one more end of turn.
/// </summary>
public class TemporarySkill : Skill {
    public int remainingTurns;
    public int maxTurns;

    public TemporarySkill() { }
    public TemporarySkill(CharacterDataSkills s, int turns )
        :base (s)
    {
        remainingTurns = turns;
    }
	
	/// <summary>
	/// Writes the base fields first, then its own version marker and counters, so DeserializeSuite
	/// must call the base reader before reading these.
	/// </summary>
	public override void SerializeSuite(BinaryWriter bw)
	{
		base.SerializeSuite(bw);
		bw.Write(0);
		bw.Write(remainingTurns);
		bw.Write(maxTurns);
	}
	public override void DeserializeSuite(BinaryReader br)
	{
		base.DeserializeSuite(br);
		int version = br.ReadInt32();
		remainingTurns = br.ReadInt32();
		maxTurns = br.ReadInt32();
	}
}

public class CharacterData
{
	/// <summary>
	/// AddPermanentSkill keeps this free of duplicate skill types; DeserializeSuite adds entries
	/// without that check.
	/// </summary>
	public List<SkillBase> permanentSkills;
    protected int _attack;
    protected int _defense;
    protected int _life;
    protected int _remainingLife;

    public List<TemporarySkill> temporarySkills;
    public int turns;
	
	public Character character;
	
	protected FLabel _damageLabel;
	protected int _currentDamageLabelCount;
	protected Timer _damageLabelTimer;
	
	protected FLabel _healLabel;
	protected int _currentHealLabelCount;
	protected Timer _healLabelTimer;
	
    public static Color DAMAGE_COLOR = new Color(1.0f, 0.5f, 0.25f);
    public static Color CRITICAL_COLOR = new Color(1.0f, 0.5f, 0.25f);
    public static Color DODGE_COLOR = new Color(0.4f, 1.0f, 1.0f);
    public static Color HEAL_COLOR = new Color(0.4f, 0.6f, 1.0f);

	public CharacterData( JsonCharacter jsonCharacter ) {
        turns = 0;
		// The attack setter clamps to at least 1, so a new character starts at attack 1 and
		// defense 0.
		attack = defense = 0;
		permanentSkills = new List<SkillBase>();
		temporarySkills = new List<TemporarySkill>();
		// A null argument leaves life at 0 and both lists empty; Clone relies on this and fills
		// the rest from DeserializeSuite.
		if (jsonCharacter!=null){
			_life = jsonCharacter.GetLife();
			_remainingLife = _life;
			// Remaining life is kept at 1 or more so a character read with zero life does not
			// start dead, while _life keeps the raw value.
			if (_remainingLife<1) _remainingLife = 1;
			InitSkillsFromJson(jsonCharacter, false);
		}
	}

    public int attack
    {
        get { return _attack; }
        set

        {
            // Attack never drops below 1, so the per-attack penalty in AttackEnemy stops at 1.
            if (value < 1) value = 1;
            if (value != _attack)
            {
				_attack = value;
            }
        }
    }

    public int life
    {
        get { return _life; }
        set
        {
            if (value != _life)
            {
				_life = value;
            }
        }

    }

    public int defense
    {
        get { return _defense; }
        set
        {
            if (value < 0) value = 0;
            if (value != _defense)
            {
				_defense = value;
            }
        }
    }

    public int remainingLife
    {
        get { return _remainingLife; }
        set
        {
            if (value < 0) value = 0;
            if (value != _remainingLife)
            {
				_remainingLife = value;
            }
        }
    }

    public override string ToString() {
        return "[" + base.ToString() + " defense="+_defense+" attack="+_attack+" life="+_life+ " remainingLife="+_remainingLife+ "]";
    }

    public float LifeRatio() {
        return (float)_remainingLife / (float)_life;
    }

    public bool IsDead() {
        return _remainingLife <= 0;
    }
	
	protected void ShowDamageLabel(int count)
	{
		if (character!=null)
		{
			// The timer clears these fields on a thread-pool thread: both sides hold the lock.
			lock (this)
			{
				if (_damageLabel!=null)
				{
					// A label is still on screen, so this adds to its total instead of spawning
					// another one. For example, hits of 3 and 2 within 500 ms show -5.
					_currentDamageLabelCount += count;
					_damageLabel.text = "-" + _currentDamageLabelCount;
				}
				else
				{
					_currentDamageLabelCount = count;
					Vector2 position = character.LocalToGlobal(Vector2.zero);
					_damageLabel = FxGameUtils.TextNote( "-" + _currentDamageLabelCount, position, DAMAGE_COLOR );
					// Due in 500 ms with period -1, so it fires once. It disposes itself and
					// resets the fields so the next hit starts a new label.
					_damageLabelTimer = new Timer( (obj) => {
						lock (this)
						{
							_damageLabelTimer.Dispose();
							_damageLabelTimer = null;
							_damageLabel = null;
							_currentDamageLabelCount=0;
						}
					}, null, 500, -1);
				}
			}
		}
	}
	
	public void ShowCriticalLabel()
	{
		if (character!=null)
		{
			Vector2 position = Vector2.zero;
			// Lifts the note by 35% of a tile above the character's origin before converting to
			// global coordinates.
			position.y += Config.tileSize*0.35f;
			position = character.LocalToGlobal(position);
			FxGameUtils.TextNote( "Critical!", position, CRITICAL_COLOR );
		}
	}
	
	public void ShowDodgeLabel()
	{
		if (character!=null)
		{
			Vector2 position = Vector2.zero;
			// Same offset as the critical note, so both notes appear at the same spot.
			position.y += Config.tileSize*0.35f;
			position = character.LocalToGlobal(position);
			FxGameUtils.TextNote( "Dodged!", position, DODGE_COLOR );
		}
	}
	
	protected void ShowHealLabel(int count)
	{
		if (character!=null)
		{
			// The timer clears these fields on a thread-pool thread: both sides hold the lock.
			lock (this)
			{
				if (_healLabel!=null)
				{
					_currentHealLabelCount += count;
					_healLabel.text = "+" + _currentHealLabelCount;
				}
				else
				{
					_currentHealLabelCount = count;
					Vector2 position = Vector2.zero;
					// Moves the heal note a quarter tile down while a damage note is live, so the
					// two do not sit on top of each other.
					if (_damageLabel!=null)
					{
						position.y -= Config.tileSize*0.25f;
					}
					position = character.LocalToGlobal(position);
					_healLabel = FxGameUtils.TextNote( "+" + _currentHealLabelCount, position, HEAL_COLOR );
					_healLabelTimer = new Timer( (obj) => {
						lock (this)
						{
							_healLabelTimer.Dispose();
							_healLabelTimer = null;
							_healLabel = null;
							_currentHealLabelCount = 0;
						}
					}, null, 500, -1);
				}
			}
		}
	}
	
	public void RestoreFullLife()
	{
		// Sets the field directly, bypassing the setter, and the next call also drops every
		// temporary skill.
		_remainingLife = _life;
		ClearTemporarySkills();
	}
	
	public bool IsFullHealth()
	{
		return _remainingLife>=_life;
	}
	
	public void Dead()
	{
		// Deals full life as damage, so remaining life reaches 0 whatever it was.
		LifeDecrease(_life);
	}
	
    protected void LifeDecrease(int count) {
		// The label shows the requested amount even when less life remains. For example, 10 damage
		// on 4 life shows -10 and leaves 0.
		ShowDamageLabel(count);
        int l = _remainingLife;
        l -= count;
        if (l < 0) l = 0;
        _remainingLife = l;
    }
	
    public void Heal(int count) {
        int l = _remainingLife;

        l += count;
        // Healing is capped at _life; no heal label is shown here.
        if (l > _life) l = _life;
        _remainingLife = l;
    }

    public bool ImproveAttackTo(int val) {
        // Only raises: a lower or equal value returns false and leaves attack as it is.
        if (val > _attack) {
            attack = val;
            return true;
        }
        return false;
    }

    public bool ImproveDefenseTo(int val) {
        if (val > _defense) {
            defense = val;
            return true;
        }
        return false;
    }

    public void AttackEnemy(CharacterData enemy) {
		int damage;
		// Captures the enemy's defense before it changes; the shield display and the attack
		// penalty below both use this pre-hit value.
		int defense = enemy.defense;
            // Damage is attack minus defense. If positive, the shield breaks and the rest goes to
            // life; otherwise the shield absorbs the whole attack. For example, attack 5 against
            // defense 2 takes 3 life and sets defense to 0, while attack 2 against defense 5
            // leaves defense 3.
            damage = this._attack - enemy.defense;
        if (damage > 0) {
			
			if (enemy.character!=null) enemy.character.ShowLifeDamage(damage);
            enemy.remainingLife -= damage;
            if (enemy.defense > 0) {
				if (enemy.character!=null) enemy.character.ShowShieldDamage(enemy.defense, defense);
            }
            enemy.defense = 0;
			if (enemy.character!=null) enemy.character.tile.CheckDowngrade();
        } else {
            enemy.defense -= _attack;
			if (enemy.character!=null) enemy.character.ShowShieldDamage(this._attack, defense);
        }



        // Each attack costs the attacker 1 attack, plus a penalty that grows with log2 of the
        // enemy's pre-hit defense. Defense 0 costs 1 in total. Defense 1 costs 2. Defense 2 gives
        // log(1)=0, so it costs 2. Defense 3 gives log2(2)=1, so it costs 3. The setter then keeps
        // attack at 1 or more.
        int deltaAttack = -1;
        if (defense > 0) {
            if (defense == 1) deltaAttack--;
            else deltaAttack -= (int)Mathf.Floor(Mathf.Log(defense - 1) / Mathf.Log(2)) + 1;
		}
		attack += deltaAttack;
		
		if (character!=null) character.ShowAttackDamage(1);
    }

    public bool IsFirstTurn() {
        return turns <= 0;
    }

    public void EndOfTurn(int inc = 1) {
        int i = temporarySkills.Count;
		// Walks backwards so RemoveAt does not shift unvisited items. For example, a skill added
		// with 2 turns reads 1, then 0, then -1, and is removed on the third call.
		while (i-->0){
			TemporarySkill s = temporarySkills[i];
			s.remainingTurns -= inc;
			if (s.remainingTurns < 0) {
				temporarySkills.RemoveAt (i);
			}
		}
        turns += inc;
    }



    public bool IsGoodGuy() {
        return HasSkill(CharacterDataSkills.GoodGuy);
    }

    public bool IsBadGuy() {
        return HasSkill(CharacterDataSkills.BadGuy);
    }

    /// <summary>
    /// Compares only the GoodGuy flag, so two characters that both lack it count as friends.
    /// </summary>
    public bool IsFriendWith(CharacterData data) {
        return IsGoodGuy() == data.IsGoodGuy();
    }

    public int TemporarySkillsListContains(CharacterDataSkills s) {
		for (int i=0 ; i<temporarySkills.Count ; i++)
		{
			TemporarySkill skill = temporarySkills[i];
			if (skill.skill==s) return i;
		}
        return -1;
    }
	
	public int PermanentSkillsListContains(CharacterDataSkills s) {
		for (int i=0 ; i<permanentSkills.Count ; i++)
		{
			SkillBase skill = permanentSkills[i];
			if (skill.skill==s) return i;
		}
        return -1;
    }
	
	/// <summary>
	/// Returns param0 of the first matching skill, searching temporary skills first, or 0 when the
	/// skill is absent.
	/// </summary>
	public float SkillRatio( CharacterDataSkills skillType ){
		Skill skill = CheckAndGetSkill(skillType);
		if (skill!=null) return skill.param0;
		return 0;
	}

    public Skill CheckAndGetSkill(CharacterDataSkills skill) {
		int index = TemporarySkillsListContains(skill);
        if (index >= 0) {
            return temporarySkills[index];
        }
		
		index = PermanentSkillsListContains(skill);
        if (index >= 0) {
            return permanentSkills[index];
        }
        return null;
    }
	
	/// <summary>
	/// Returns 0 when the skill is absent and -1 for a permanent skill. Otherwise it returns
	/// remainingTurns plus 1, because a skill at 0 turns is still active for one more turn.
	/// </summary>
	public int SkillRemainingTurns( CharacterDataSkills skillEnum ) {
		Skill skill = CheckAndGetSkill(skillEnum);
		TemporarySkill tempSkill = skill as TemporarySkill;
		if (tempSkill==null)
		{
			if (skill==null) return 0;
			return -1;
		}
		return tempSkill.remainingTurns+1;
	}
	
	public float SkillRemainingRatio( CharacterDataSkills skillEnum ) {
		// Unlike CheckAndGetSkill, this checks permanent skills first, so a skill present in both
		// lists reads as full here.
		int index = PermanentSkillsListContains(skillEnum);
        if (index >= 0) {
            return 1;
        }
		
		index = TemporarySkillsListContains(skillEnum);
		if (index>=0)
		{
			TemporarySkill skill = temporarySkills[index];
			// For example, remainingTurns 1 and maxTurns 4 gives 2/4 = 0.5.
			return (float)(skill.remainingTurns+1)/skill.maxTurns;
		}
		return 0;
	}

    public void ClearTemporarySkills() {
        temporarySkills.Clear();
    	SetAllDirty();
    }

    public SkillBase PermanentSkill(CharacterDataSkills skill) {
        int index = PermanentSkillsListContains(skill);
        if (index >= 0) {
            return permanentSkills[index];
        }
        return null;
    }

    public bool HasSkill(CharacterDataSkills skill) {
        return TemporarySkillsListContains(skill)>=0 || PermanentSkillsListContains(skill)>=0;
    }

    public void RemovePermanentSkill(CharacterDataSkills s) {
        int permaSkillListIndex = PermanentSkillsListContains(s);
        if (permaSkillListIndex >= 0) {
            permanentSkills.RemoveAt(permaSkillListIndex);
        }
    }
	
    public void InitSkillsFromJson(JsonCharacter json, bool withNames) {
        List<JsonCharacterSkill> skillTuples = json.GetCharacterSkills();
        foreach (JsonCharacterSkill tuple in skillTuples) {
			// Look for 0.1f as 10% probability
			if (tuple.randomRatio<1 && RXRandom.Float()>=tuple.randomRatio) continue;
			
			SkillBase skill = tuple.skill.Clone( withNames );
			// AddPermanentSkill ignores repeats, so the first JSON entry of each skill type wins.
			AddPermanentSkill(skill);
        }
    }
	
	public void AddPermanentSkill( CharacterDataSkills s ){
		AddPermanentSkill(s,string.Empty);
	}

    public void AddPermanentSkill( CharacterDataSkills s, string name){
        AddPermanentSkill(s,name,-1);
    }
	
    public void AddPermanentSkill( CharacterDataSkills s, string name, float param0 ){
        AddPermanentSkill( new SkillBase(s,name,param0) );
    }
	
	
	public void AddPermanentSkill( SkillBase skill )
	{
		// Ignores a skill whose type is already present; the existing entry and its parameter
		// stay.
		if (PermanentSkillsListContains(skill.skill)<0) permanentSkills.Add(skill);
	}
	
    public void AddTemporarySkill(CharacterDataSkills s, int turns_) {
        // Passing turns as maxTurns caps the total. For example, re-adding 3 turns to a skill with
        // 1 left gives 4, which is trimmed to 3.
        AddTemporarySkill( s, turns_, turns_, -1);
    }

    public void AddTemporarySkill( CharacterDataSkills s, int turns_, int maxTurns, float param0=-1) {
        int existingSkillIndex = TemporarySkillsListContains(s);
		
		TemporarySkill addedSkill;
		
        if (existingSkillIndex < 0) {
            addedSkill = new TemporarySkill(s, turns_);
            temporarySkills.Add(addedSkill);
        }
        else {
            addedSkill = temporarySkills[existingSkillIndex];
            // An existing skill is extended rather than duplicated, and its param0 is overwritten
            // below.
            addedSkill.remainingTurns += turns_;
        }
		
		addedSkill.param0 = param0;
		
		if (maxTurns>=0){
			if (addedSkill.remainingTurns>maxTurns) addedSkill.remainingTurns = maxTurns;
		}
		
		// A negative maxTurns keeps the larger of the stored maximum and the new remaining turns,
		// so in this case the stored maximum only grows.
		if (maxTurns<0){
			if (addedSkill.remainingTurns>addedSkill.maxTurns){
				maxTurns = addedSkill.remainingTurns;
			} else {
				maxTurns = addedSkill.maxTurns;
			}
		}
		
		addedSkill.maxTurns = maxTurns;
    }
	
	protected void SetAllDirty() {
	}
	
	public void SerializeSuite(BinaryWriter bw)
	{
		// Layout is version 0, attack, defense, life, remaining life and turns, then a count with
		// that many permanent skills, then a count with the temporary skills. DeserializeSuite
		// reads them back in the same order.
		bw.Write(0);
        bw.Write(_attack);
        bw.Write(defense);
        bw.Write(_life);
        bw.Write(_remainingLife);
		
		bw.Write(turns);
		
		bw.Write(permanentSkills.Count);
		foreach (SkillBase skill in permanentSkills)
			skill.SerializeSuite(bw);
		
		bw.Write(temporarySkills.Count);
		foreach (TemporarySkill skill in temporarySkills)
			skill.SerializeSuite(bw);
	}
	
	public void DeserializeSuite(BinaryReader br)
	{
		int version = br.ReadInt32();
		_attack = br.ReadInt32();
		// Defense goes through its setter and is clamped at 0; the other stats are written to the
		// fields directly.
		defense = br.ReadInt32();
		_life = br.ReadInt32();
		_remainingLife = br.ReadInt32();
		
		turns = br.ReadInt32();
		
		// Both lists are cleared first, so reading into an existing character replaces its skills
		// rather than appending to them.
		permanentSkills.Clear();
		int skillCount = br.ReadInt32();
		for (int i=0 ; i<skillCount ; i++)
		{
			SkillBase skill = new SkillBase();
			skill.DeserializeSuite(br);
			permanentSkills.Add(skill);
		}
		
		temporarySkills.Clear();
		skillCount = br.ReadInt32();
		for (int i=0 ; i<skillCount ; i++)
		{
			TemporarySkill skill = new TemporarySkill();
			skill.DeserializeSuite(br);
			temporarySkills.Add(skill);
		}
		
		SetAllDirty();
	}
	
	public CharacterData Clone()
	{
		// Round-trips stats and skill lists through a memory stream. The character link and label
		// fields are not written, so the copy starts without them.
		using (MemoryStream ms = new MemoryStream()) {
			using (BinaryWriter bw = new BinaryWriter(ms)) {
				SerializeSuite(bw);
				
				// Rewinds so the reader starts at the first byte written.
				ms.Position = 0;
				using (BinaryReader br = new BinaryReader(ms)) {
					CharacterData data = new CharacterData(null);
					data.DeserializeSuite(br);
					return data;
				}
			}
		}
	}
}
