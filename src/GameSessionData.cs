/*
 * Holds one play session's board and counters, stores them as a versioned binary record, and keeps
 * a snapshot per saved turn for rewinding. Save writes the main file and copies it into a folder
 * named after the session; RewindTurns searches those snapshots backwards, and RewindToTurnIndex
 * turns one of them back into the main file and deletes the later ones. Add merges the counters of
 * several sessions, and ToJson reports them. Play time comes from GenericProgressData, which also
 * caches the current session that a rewind clears.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Game session data.
/// </summary>
public class GameSessionData : IBinarySerializable
{
	protected int _sessionId;
	protected string _fileName;
	/// <summary>
	/// Prefix shared by the main file and the per-turn snapshot folder; only the session-id
	/// constructor sets it.
	/// </summary>
	protected string _baseFileName;
	public const int PLAY_MODE_1P = 0;
	public const int PLAY_MODE_2P = 1;

	public GridTile[] tiles;
	/// <summary>
	/// RewindTurns treats a snapshot whose value here is negative as a candidate rewind point.
	/// </summary>
	public int dayCountdown;
	public int maxDayCount;
	public int maxNightTilesCount;
	/// <summary>
	/// Defaults sets this and dangerZoneCountdown to int.MaxValue.
	/// </summary>
	public int enemyCountdown;
	public int dangerZoneCountdown;
	public int bossOn;
	public int playMode;
	public int currentHeroIndex;
	public int currentHeroTurns;
	
	public int kills;
	public int turns;
	public Dictionary<int, int> weaponPicks;
	public Dictionary<int, int> shieldPicks;
	public Dictionary<int, int> foodPicks;
	public int died;
	public Dictionary<int, int> enemyKills;
	public int rewindCount;
	/// <summary>
	/// -1 means no rewind has happened yet.
	/// </summary>
	public int lastRewindTurn;
	/// <summary>
	/// Play-time readings at creation and at the last save; ToJson reports their difference as
	/// durationSeconds.
	/// </summary>
	public float startingPlayDuration;
	public float endingPlayDuration;
	public long dateTicks;

	public GameSessionData(int sessionId)
	{
		_sessionId = sessionId;
		// Example: session 3 gives "gamesession3" and the main file "gamesession3.data".
		_baseFileName = "gamesession" + _sessionId;
		_fileName = _baseFileName + ".data";
		Load();
	}

	/// <summary>
	/// Loads an arbitrary file, which is how turn snapshots are opened as sessions.
	/// </summary>
	public GameSessionData(int sessionId, string fileName)
	{
		_sessionId = sessionId;
		_fileName = fileName;
		Load();
	}

	public int sessionId
	{
		get
		{
			return _sessionId;
		}
	}

	public void Load()
	{
		BinaryUtils.Load(_fileName, this);
	}

	public void Save(Grid grid)
	{
		endingPlayDuration = GenericProgressData.Instance.playDuration;
		// Shares the grid's array rather than copying it, so serialization writes the board as it
		// is now.
		tiles = grid.tiles;
		BinaryUtils.Save(_fileName, this);
		// Example: session 3 at turn 12 also produces "gamesession3/turn12.data".
		FileUtils.Copy(_fileName, _baseFileName + "/turn" + turns + ".data");
	}

	/// <summary>
	/// Hands the loaded tiles to the grid, which must have at least as many slots. Tiles come out
	/// of deserialization with no grid, so each one gets the grid and a rebuilt view here.
	/// </summary>
	public void Inject(Grid grid)
	{
		for (int i = 0; i < tiles.Length; ++i)
		{
			GridTile tile = tiles[i];
			if (tile != null)
			{
				tile.grid = grid;
				tile.CreateViewHierarchy();
				tile.GoTo(tile.r, tile.c, true, -1);
				// Setting the position equal to the goal puts the tile at its resting place at
				// once.
				tile.x = tile.xGoal;
				tile.y = tile.yGoal;
			}
			// Empty slots are copied too, so they also clear the matching grid cell.
			grid.tiles[i] = tile;
		}
	}

	public void Reset()
	{
		// Removes the saved file and reloads, so the object takes whatever Load yields with no
		// file present.
		FileUtils.Delete(_fileName);
		Load();
	}

	public bool IsEmpty()
	{
		// True after Defaults or KeepStatsOnly, which both leave an empty array.
		return (tiles.Length == 0);
	}
	
	public bool is2PMode() {
		return playMode == PLAY_MODE_2P;
	}
	
	public bool is1PMode() {
		return playMode == PLAY_MODE_1P;
	}
	
	public int playersCount() {
		if (is2PMode()) {
			return 2;
		} 
		else {
			return 1;
		}
	}

	/// <summary>
	/// Sums the counters and merges each per-level dictionary, adding a key when it is missing.
	/// Example: weaponPicks {2:3} plus {2:1, 4:1} gives {2:4, 4:1}. Board and countdown fields are
	/// left untouched.
	/// </summary>
	public void Add(GameSessionData sessionAdd)
	{
		kills += sessionAdd.kills;
		died += sessionAdd.died;
		turns += sessionAdd.turns;
		rewindCount += sessionAdd.rewindCount;
		foreach (KeyValuePair<int, int> kvp in sessionAdd.weaponPicks)
		{
			if (!weaponPicks.ContainsKey(kvp.Key))
			{
				weaponPicks.Add(kvp.Key, 0);
			}
			weaponPicks[kvp.Key] += kvp.Value;
		}
		foreach (KeyValuePair<int, int> kvp in sessionAdd.shieldPicks)
		{
			if (!shieldPicks.ContainsKey(kvp.Key))
			{
				shieldPicks.Add(kvp.Key, 0);
			}
			shieldPicks[kvp.Key] += kvp.Value;
		}
		foreach (KeyValuePair<int, int> kvp in sessionAdd.foodPicks)
		{
			if (!foodPicks.ContainsKey(kvp.Key))
			{
				foodPicks.Add(kvp.Key, 0);
			}
			foodPicks[kvp.Key] += kvp.Value;
		}
		foreach (KeyValuePair<int, int> kvp in sessionAdd.enemyKills)
		{
			if (!enemyKills.ContainsKey(kvp.Key))
			{
				enemyKills.Add(kvp.Key, 0);
			}
			enemyKills[kvp.Key] += kvp.Value;
		}
	}

	public void Defaults()
	{
		tiles = new GridTile[0];
		kills = turns = 0;
		dayCountdown = 0;
		playMode = PLAY_MODE_1P;
		currentHeroIndex = 0;
		currentHeroTurns = 0;
		maxDayCount = 20;
		maxNightTilesCount = 1;
		// Both countdowns start as far away as an int allows.
		enemyCountdown = dangerZoneCountdown = int.MaxValue;
		bossOn = 0;
		died = 0;
		rewindCount = 0;
		lastRewindTurn = -1;
		weaponPicks = new Dictionary<int, int>();
		shieldPicks = new Dictionary<int, int>();
		foodPicks = new Dictionary<int, int>();
		enemyKills = new Dictionary<int, int>();
		// Both ends get the same reading, so a new session starts with a duration of zero.
		startingPlayDuration = endingPlayDuration = GenericProgressData.Instance.playDuration;
		dateTicks = DateTime.UtcNow.Ticks;
	}

	/// <summary>
	/// Keeps the counters but drops the board and every snapshot from turn 0 to turns inclusive.
	/// </summary>
	public void KeepStatsOnly()
	{
		tiles = new GridTile[0];
		for (int i = 0; i <= turns; ++i)
		{
			FileUtils.Delete(_baseFileName + "/turn"  + i + ".data");
		}
	}

	/// <summary>
	/// Returns how many turns a rewind would undo, or 0. Example: turns 10 and a found index of 8
	/// give 2; an index of 1 or -1 gives 0.
	/// </summary>
	public int CanRewind()
	{
		int foundIndex;
		if (Config.SWIPE_MODE_THREES) {
			foundIndex = RewindTurns(20);
		} else {
			foundIndex = RewindTurns(1);
		}
		if (foundIndex > 1)
		{
			return turns - foundIndex;
		}
		return 0;
	}

	/// <summary>
	/// Returns a snapshot index to rewind to, or -1. The search walks backwards from the latest
	/// turn, and only indexes of 1 or more are checked after the first step.
	/// </summary>
	protected int RewindTurns(int turnCount, bool manageLastRewindTurn = false)
	{
		int foundIndex = turns - 1;
		int countKills = 0;
		bool foundCountKills = false;
		
		int resultIndex = -1;
		int rewindIndex = -1;
		if (Config.SWIPE_MODE_THREES) {
			// Threes mode: starts turnCount turns back and takes the nearest existing snapshot at
			// or below that. Example: turns 50 and turnCount 20 try turn 30 first, then 29, and so
			// on.
			foundIndex = turns - turnCount;
			while(true) {
				string tileFileName = _baseFileName + "/turn"  + foundIndex + ".data";
				if (FileUtils.Exists(tileFileName))
				{
					resultIndex = foundIndex;
					break;
				}
				if (--foundIndex < 1)
				{
					break;
				}
			}
		} else {
			while(true) {
				string tileFileName = _baseFileName + "/turn"  + foundIndex + ".data";
				if (FileUtils.Exists(tileFileName))
				{
					// Opens the snapshot as a full session to read its dayCountdown.
					GameSessionData newSession = new GameSessionData(_sessionId, tileFileName);
					if (foundCountKills)
					{
						// After the count is reached, each further negative snapshot moves the
						// rewind point back, so the result is the oldest snapshot in that run.
						if (newSession.dayCountdown < 0)
						{
							rewindIndex = foundIndex;
						}
						else
						{
							// The first non-negative snapshot ends the run. Example: turns 10 and
							// turnCount 1, with turns 9 and 8 negative and turn 7 not, returns 8.
							resultIndex = rewindIndex;
							if (manageLastRewindTurn && resultIndex == lastRewindTurn)
							{
								// Skipping the last rewind point resumes the search; countKills is
								// not reset, so the next negative snapshot becomes the new point.
								foundCountKills = false;
							}
							else {
								break;
							}
						}
					}
					else
					{
						if (newSession.dayCountdown < 0)
						{
							++countKills;
							if (countKills >= turnCount)
							{
								rewindIndex = foundIndex;
								foundCountKills = true;
							}
						}
					}
				}
				if (--foundIndex < 1)
				{
					break;
				}
			}
		}
		return resultIndex;
	}

	public void Rewind()
	{
		if (Config.SWIPE_MODE_THREES) {
			Rewind(20);
		} else {
			Rewind(1);
		}
		
	}

	public void Rewind(int turnCount)
	{
		int foundIndex = RewindTurns(turnCount, false);
		
		// When nothing is found, the rewind falls back to turn 1.
		if (foundIndex < 1)
		{
			foundIndex = 1;
		}
		
		RewindToTurnIndex(foundIndex);
	}

	/// <summary>
	/// Loads the chosen snapshot, marks it with one more rewind and the turn it came from, then
	/// writes it back and copies it over the main file.
	/// </summary>
	public void RewindToTurnIndex(int newTurns)
	{
		string tileFileName = _baseFileName + "/turn"  + newTurns + ".data";
		GameSessionData newSession = new GameSessionData(_sessionId, tileFileName);
		newSession.rewindCount = rewindCount + 1;
		newSession.lastRewindTurn = newTurns;
		newSession.endingPlayDuration = GenericProgressData.Instance.playDuration;
		BinaryUtils.Save(tileFileName, newSession);
		// The copy must happen before the cached session is reset below, so that the reload reads
		// the rewound state.
		FileUtils.Copy(tileFileName, _fileName);

		// Remove the turns past the new turns
		for (int i = newTurns+1; i <= turns; ++i) {
			// Snapshots after the new turn are deleted up to the current turns value.
			FileUtils.Delete(_baseFileName + "/turn"  + i + ".data");
		}
		// Clearing the cache makes GenericProgressData reload this session from the main file on
		// next access.
		GenericProgressData.Instance.ResetCurrentGameSession();
	}

	/// <summary>
	/// Example: turns 12 and count 3 rewind to the turn-9 snapshot.
	/// </summary>
	public void BackUndo(int count) {
		RewindToTurnIndex(turns-count);
	}
	/// <summary>
	/// The first pick of a level adds the key at 0 and then increments it to 1.
	/// </summary>
	public void PickItem(ref Dictionary<int, int> dico, int level)
	{
		if (!dico.ContainsKey(level))
		{
			dico.Add(level, 0);
		}
		++dico[level];
	}

	public void PickWeapon(int level)
	{
		PickItem(ref weaponPicks, level);
	}

	public void PickShield(int level)
	{
		PickItem(ref shieldPicks, level);
	}

	public void PickFood(int level)
	{
		PickItem(ref foodPicks, level);
	}

	public void KillEnemy(int level)
	{
		kills++;
		PickItem(ref enemyKills, level);
	}

	public void Died()
	{
		// Sets the flag rather than counting, so a total built with Add counts sessions that ended
		// in death.
		died = 1;
	}

	public string ToJson()
	{
		string json = "{\"sessionId\":" + _sessionId + ",\"kills\":" + kills + ",\"turns\":" + turns + ",\"died\":" + died + ",\"rewinds\":" + rewindCount;
		// The duration is formatted with the invariant culture so the decimal point is "." in
		// every locale; the start date is a local short date.
		json += ",\"started\":\"" + new DateTime(dateTicks).ToLocalTime().ToShortDateString() + "\",\"durationSeconds\":" + (endingPlayDuration - startingPlayDuration).ToString(CultureInfo.InvariantCulture);
		json += ",\"weapon_picks\":{";
		bool first = true;
		foreach (KeyValuePair<int, int> kvp in weaponPicks)
		{
			if (!first)
			{
				json += ",";
			}
			// Keys get a "v_" prefix. Example: weaponPicks {3:2} becomes "weapon_picks":{"v_3":2}.
			json += "\"v_" + kvp.Key + "\":" + kvp.Value + "";
			first = false;
		}
		json += "}";
		json += ",\"shield_picks\":{";
		first = true;
		foreach (KeyValuePair<int, int> kvp in shieldPicks)
		{
			if (!first)
			{
				json += ",";
			}
			json += "\"v_" + kvp.Key + "\":" + kvp.Value + "";
			first = false;
		}
		json += "}";
		json += ",\"food_picks\":{";
		first = true;
		foreach (KeyValuePair<int, int> kvp in foodPicks)
		{
			if (!first)
			{
				json += ",";
			}
			json += "\"v_" + kvp.Key + "\":" + kvp.Value + "";
			first = false;
		}
		json += "}";

		json += ",\"enemy_kills\":{";
		first = true;
		foreach (KeyValuePair<int, int> kvp in enemyKills)
		{
			if (!first)
			{
				json += ",";
			}
			json += "\"v_" + kvp.Key + "\":" + kvp.Value + "";
			first = false;
		}
		json += "}";
		
		json += "}";
		return json;
	}

	public void SerializeSuite(BinaryWriter bw)
	{
		// The write order here must match the read order in DeserializeSuite.
		bw.Write(10); // GameSessionData version

		bw.Write(kills);
		bw.Write(dayCountdown);
		bw.Write(maxDayCount);
		bw.Write(maxNightTilesCount);
		bw.Write(enemyCountdown);
		bw.Write(dangerZoneCountdown);
		bw.Write(bossOn);
		bw.Write(currentHeroIndex);
		bw.Write(playMode);
		bw.Write(currentHeroTurns);
		bw.Write(turns);
		BinaryUtils.Write(weaponPicks, bw);
		BinaryUtils.Write(shieldPicks, bw);
		BinaryUtils.Write(foodPicks, bw);
		BinaryUtils.Write(enemyKills, bw);
		bw.Write((double)startingPlayDuration);
		bw.Write((double)endingPlayDuration);
		bw.Write(dateTicks);

		// Each tile slot is written as a presence flag; a present tile then gets r, c and its own
		// data.
		bw.Write(tiles.Length);
		foreach (GridTile tile in tiles)
		{
			if (tile == null)
			{
				bw.Write(false);
			}
			else
			{
				bw.Write(true);
				bw.Write(tile.r);
				bw.Write(tile.c);
				tile.SerializeSuite(bw);
			}
		}
		// Written last, and read only from version 6 on.
		bw.Write(rewindCount);
		bw.Write(lastRewindTurn);
	}

	public void DeserializeSuite(BinaryReader br, int version)
	{
		// The version is read from the stream and replaces the parameter.
		version = br.ReadInt32(); // GameSessionData version

		kills = br.ReadInt32();
		dayCountdown = br.ReadInt32();
		// Fields added in later versions are read only when present; older records get fixed
		// values for maxDayCount, maxNightTilesCount and the rewind fields.
		if (version >= 5)
		{
			maxDayCount = br.ReadInt32();
		}
		else
		{
			maxDayCount = 20;
		}
		if (version >= 7)
		{
			maxNightTilesCount = br.ReadInt32();
		}
		else
		{
			maxNightTilesCount = 1;
		}
		// Fields read under a version check with no else branch keep whatever value the object
		// held before this call.
		if (version >= 2)
		{
			enemyCountdown = br.ReadInt32();
			dangerZoneCountdown = br.ReadInt32();
			if (version >= 3)
			{
				bossOn = br.ReadInt32();
			}
		}
		if (version >= 8)
		{
			currentHeroIndex = br.ReadInt32();
		}
		if (version >= 9)
		{
			playMode = br.ReadInt32();
		}
		if (version >= 10)
		{
			currentHeroTurns = br.ReadInt32();
		}
		
		if (version >= 1)
		{
			turns = br.ReadInt32();
			weaponPicks = BinaryUtils.ReadDicoIntInt(br);
			shieldPicks = BinaryUtils.ReadDicoIntInt(br);
			foodPicks = BinaryUtils.ReadDicoIntInt(br);
			if (version >= 4)
			{
				enemyKills = BinaryUtils.ReadDicoIntInt(br);
			}
			startingPlayDuration = (float)br.ReadDouble();
			endingPlayDuration = (float)br.ReadDouble();
			dateTicks = br.ReadInt64();
		}

		// Reads the two ints written after each flag and passes them, with a null grid that Inject
		// fills in later, to GridTile.GetGridTileDeserializeSuite.
		int len = br.ReadInt32();
		tiles = new GridTile[len];
		for (int i = 0; i < len; ++i)
		{
			bool isTile = br.ReadBoolean();
			if (isTile)
			{
				int grid = br.ReadInt32();
				int type = br.ReadInt32();
				tiles[i] = GridTile.GetGridTileDeserializeSuite(null, grid, type, br, false);
			}
		}
		if (version >= 6)
		{
			rewindCount = br.ReadInt32();
			lastRewindTurn = br.ReadInt32();
		}
		else
		{
			rewindCount = 0;
			lastRewindTurn = -1;
		}
	}
}
