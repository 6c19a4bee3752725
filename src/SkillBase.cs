using System.Collections.Generic;
using System.IO;

/// <summary>
/// A permanent skill with an optional display name. In Levels/Characters a skill is an object with
/// "skill" (a CharacterDataSkills name), and optionally "name" and "param0". The binary form is
/// Skill's, then its own version and the name.
/// </summary>
public class SkillBase : Skill
{
	public string name = string.Empty;

	public SkillBase()
	{
	}

	public SkillBase(CharacterDataSkills skill_, string name_, float param0_) : base(skill_)
	{
		name = name_ ?? string.Empty;
		param0 = param0_;
	}

	/// <summary>
	/// The name is kept only when withNames is set. A missing "param0" keeps -1.
	/// </summary>
	public SkillBase(Dictionary<string, object> json, bool withNames)
	{
		skill = CodeUtils.ParseEnum<CharacterDataSkills>(json["skill"].ToString());
		if (json.ContainsKey("param0"))
		{
			param0 = System.Convert.ToSingle(json["param0"], System.Globalization.CultureInfo.InvariantCulture);
		}
		if (withNames && json.ContainsKey("name"))
		{
			name = json["name"].ToString();
		}
	}

	/// <summary>
	/// A copy with the same skill and param0; the name is copied only when withNames is set.
	/// </summary>
	public SkillBase Clone(bool withNames)
	{
		return new SkillBase(skill, withNames ? name : string.Empty, param0);
	}

	public override void SerializeSuite(BinaryWriter bw)
	{
		base.SerializeSuite(bw);
		bw.Write(0);
		bw.Write(name);
	}

	public override void DeserializeSuite(BinaryReader br)
	{
		base.DeserializeSuite(br);
		int version = br.ReadInt32();
		name = br.ReadString();
	}
}
