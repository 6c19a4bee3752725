/*
 * Single shared record of total play time, the current session number and a cached best kill
 * count, stored in one binary file. Play time builds up by adding the Time.fixedTime elapsed since
 * the last mark. The current session is loaded lazily and cleared by a rewind, and Restart closes
 * it by keeping only its stats, logging it and moving on to the next session id.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Generic progress data.
/// </summary>
public class GenericProgressData : IBinarySerializable
{
	private static readonly GenericProgressData instance;

	protected static string fileName;

	/// <summary>
	/// Time.fixedTime at the last flush; the next flush adds the time elapsed since then.
	/// </summary>
	public float fixedTimeForPlayDurationSinceLastSave;
	public float playDuration;
	public int sessionId;

	protected int _maxKills;

	protected GameSessionData _currentGameSession;

	static GenericProgressData()
	{
		instance = new GenericProgressData();
	}

	private GenericProgressData()
	{
		fileName = "generic_progress.data";
		Load();
	}

	public static GenericProgressData Instance
	{
		get
		{
			return instance;
		}
	}

	public void Load()
	{
		BinaryUtils.Load(fileName, this);
	}

	public void Save()
	{
		FlushPlayDuration();
		BinaryUtils.Save(fileName, this);
		Load();
	}

	public int maxKills
	{
		get
		{
			// -1 means not yet computed; the scan loads every earlier session file and keeps the
			// highest kill count.
			if (_maxKills == -1)
			{
				GameSessionData session0 = new GameSessionData(0);
				_maxKills = session0.kills;
				for (int i = 1; i < sessionId; ++i)
				{
					GameSessionData session = new GameSessionData(i);
					if (session.kills > _maxKills)
					{
						_maxKills = session.kills;
					}
				}
			}
			int result = _maxKills;
			// The live session takes part without being cached, so the result follows its kills.
			if (currentGameSession.kills > _maxKills) {
				result = currentGameSession.kills;
			}
			return result;
		}
	}
	
	public void Defaults()
	{
		playDuration = 0;
		sessionId = 0;
		fixedTimeForPlayDurationSinceLastSave = Time.fixedTime;
		_maxKills = -1;
	}
	
	public void SerializeSuite(BinaryWriter bw)
	{
		bw.Write(0); // version

		bw.Write((double)playDuration);
		bw.Write(sessionId);
		bw.Write(_maxKills);
	}

	public void DeserializeSuite(BinaryReader br, int version)
	{
		version = br.ReadInt32(); // version

		playDuration = (float)br.ReadDouble();
		sessionId = br.ReadInt32();
		_maxKills = -1;
		if (version >= 1)
		{
			_maxKills = br.ReadInt32();
		}
	}

	public GameSessionData currentGameSession
	{
		get
		{
			if (_currentGameSession == null) {
				// Flushing first means the new session's starting play duration includes all time
				// up to now.
				FlushPlayDuration();
				_currentGameSession = new GameSessionData(sessionId);
			}
			return _currentGameSession;
		}
	}
	
	public void ResetCurrentGameSession() {
		_currentGameSession = null;
	}

	protected void LogCurrentSession()
	{
		BLLogs.Instance.Send(currentGameSession.sessionId, currentGameSession.ToJson());
	}

	/// <summary>
	/// Records the death and updates the best kill count before saving and logging the session.
	/// </summary>
	public void GameOver()
	{
		currentGameSession.Died();
		if (currentGameSession.kills > _maxKills)
		{
			_maxKills = currentGameSession.kills;
		}
		FlushPlayDuration();
		Main.instance.TrySaving();
		LogCurrentSession();
	}

	public void Restart()
	{
		FlushPlayDuration();
		currentGameSession.KeepStatsOnly();
		Main.instance.TrySaving();
		LogCurrentSession();
		// The id moves on only after the old session has been cleared, saved and logged; the cache
		// is dropped so the next access opens the new session's file.
		sessionId++;
		_currentGameSession = null;
		Save();
	}
	
	public void FlushPlayDuration() {
		// Example: mark 100 and fixedTime 130 add 30 seconds and move the mark to 130.
		playDuration += Time.fixedTime - fixedTimeForPlayDurationSinceLastSave;
		ResumePlayDuration();
	}
	
	public void ResumePlayDuration() {
		fixedTimeForPlayDurationSinceLastSave = Time.fixedTime;
	}

	public GameSessionData GetGlobalGameSessionData()
	{
		GameSessionData global = new GameSessionData(0);
		for (int i = 1; i < sessionId; ++i)
		{
			GameSessionData session = new GameSessionData(i);
			global.Add(session);
		}
		// With sessionId 0, session 0 is the current one and has already been loaded above, so
		// nothing more is added.
		if (sessionId > 0)
		{
			global.Add(currentGameSession);
		}
		return global;
	}
}
