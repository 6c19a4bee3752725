/*
 * Shared cache of character definitions keyed by id, built on first request from the list that
 * Settings loads.
 */
using System.Collections.Generic;

/// <summary>
/// Levels.
/// </summary>
public class Levels
{
	private static readonly Levels instance;

	private Dictionary<int, JsonCharacter> _characters;

	static Levels()
	{
		instance = new Levels();
	}

	private Levels()
	{
	}

	public static Levels Instance
	{
		get
		{
			return instance;
		}
	}

	public Dictionary<int, JsonCharacter> GetCharacters() {
		if (_characters == null) {
			List<object> charactersDef = Settings.Instance.GetCharactersList ();
			_characters = new Dictionary<int, JsonCharacter> ();
			foreach (Dictionary<string, object> character in charactersDef) {
				JsonCharacter jsoncharacter = new JsonCharacter (character);
				// A duplicate id makes Dictionary.Add throw.
				_characters.Add (jsoncharacter.id, jsoncharacter);
			}
		}
		return _characters;
	}
	
	public JsonCharacter GetCharacter(int id) {
		GetCharacters ();
		if (_characters.ContainsKey(id)) {
			return _characters[id];
		}
		// Unknown ids give null rather than an exception.
		return null;
	}
	
	public void ClearCache() {
		// Only drops this map; the source JSON stays cached in Settings until its own ClearCache
		// is called.
		_characters = null;
	}
}
