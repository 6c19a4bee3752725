/*
 * Character definitions read from parsed JSON dictionaries. Only the id is read at construction;
 * the other fields are parsed on the first getter call, and the skills entries are wrapped as
 * JsonCharacterSkill objects with an optional random ratio.
 */
using System.Collections.Generic;

/// <summary>
/// Level entry.
/// </summary>
public class JsonCharacterSkill
{
	public SkillBase skill;
	/// <summary>
	/// Stays 1 when the entry has no "randomratio" key.
	/// </summary>
	public float randomRatio = 1f;
	
	public JsonCharacterSkill(Dictionary<string, object> json)
	{
		skill = new SkillBase(json, true);
		if (json.ContainsKey("randomratio")) {
			randomRatio = float.Parse(json["randomratio"].ToString());
		}
	}
}

public class JsonCharacter
{
	public int id;
	protected Dictionary<string, object> _json;
	protected bool _parsed = false;
	protected string _asset;
	protected string _bgasset;
	protected string _name;
	protected string _beforename;
	protected string _description;
	protected List<object> _skills;
	protected List<JsonCharacterSkill> _characterSkills;
	protected bool _nightOnly;
	protected bool _fullMoonOnly;
	/// <summary>
	/// -1 means the JSON has no "life" key.
	/// </summary>
	protected int _life = -1;

	public JsonCharacter(Dictionary<string, object> json)
	{
		// A missing or non-numeric "id" fails at construction; other keys fail only on first
		// access.
		id = int.Parse(json["id"].ToString());
		_json = json;
	}
	
	protected void Parse() {
		// "asset", "bgasset", "name" and "skills" are required, and each skills entry must be a
		// dictionary; "beforename" defaults to "a", and description stays null when absent.
		if (_parsed == false) {
			_parsed = true;
			if (_json.ContainsKey("life")) {
				_life = int.Parse(_json["life"].ToString ());
			}
			_asset = _json["asset"].ToString();
			_bgasset = _json["bgasset"].ToString();
			_name = _json["name"].ToString();
			if (_json.ContainsKey("beforename")) {
				_beforename = _json["beforename"].ToString();
			}
			else {
				_beforename = "a";
			}
			_skills = (List<object>)_json["skills"];
			_characterSkills = new List<JsonCharacterSkill>();
			foreach (Dictionary<string, object> skillFormat in _skills)
			{
				JsonCharacterSkill cSkill = new JsonCharacterSkill(skillFormat);
				_characterSkills.Add(cSkill);
			}
			if (_json.ContainsKey("description")) {
				_description = _json["description"].ToString();
			}
		}
	}
	
	/// <summary>
	/// Copies only the top-level dictionary and replaces the overwritten keys; the clone parses
	/// again on its own first access. A null overwrite gives a clone over the same dictionary.
	/// </summary>
	public JsonCharacter Clone(Dictionary<string, object> overwrite) {
		if (overwrite == null) {
			return new JsonCharacter(_json);
		}
		Dictionary<string, object> json = new Dictionary<string, object>(_json);
		foreach (KeyValuePair<string, object> kvp in overwrite) {
			json[kvp.Key] = kvp.Value;
		}
		return new JsonCharacter(json);
	}
	
	public int GetLife() {
		Parse();
		return _life;
	}
	
	public string GetAsset() {
		Parse();
		return _asset;
	}
	
	public string GetBgAsset() {
		Parse();
		return _bgasset;
	}
	
	public string GetName() {
		Parse();
		return _name;
	}
	
	public string GetBeforeName() {
		Parse();
		return _beforename;
	}
	
	public List<JsonCharacterSkill> GetCharacterSkills() {
		Parse();
		return _characterSkills;
	}
	
	public string GetDescription() {
		Parse();
		return _description;
	}

	public override string ToString() {
		// _name is empty in the output until a getter has triggered parsing.
		return "[" + base.ToString()+ " id="+id+" name="+_name+"]";
	}
}
