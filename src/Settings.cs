/*
 * Shared loader that reads the character definition JSON from Resources once and caches the parsed
 * dictionary until ClearCache is called.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings.
/// </summary>
public class Settings
{
	private static readonly Settings instance;

	private Dictionary<string, object> _charactersDef;

	static Settings()
	{
		instance = new Settings();
	}

	private Settings()
	{
	}

	public static Settings Instance
	{
		get
		{
			return instance;
		}
	}

	protected void LoadCharacters() {
		TextAsset file = (TextAsset) Resources.Load("Levels/Characters", typeof(TextAsset));
		_charactersDef = file.text.dictionaryFromJson();
		// The asset is unloaded once its text has been parsed into the dictionary.
		Resources.UnloadAsset(file);
	}

	public List<object> GetCharactersList() {
		if (_charactersDef == null) {
			LoadCharacters();
		}
		// The root object must hold a "characters" list; Levels treats each item as one character
		// dictionary.
		return (List<object>)_charactersDef ["characters"];
	}

	public void ClearCache() {
		_charactersDef = null;
	}
}
