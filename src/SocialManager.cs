/*
 * Keeps the best known leaderboard scores and achievement progress, plus a map of values the
 * platform has not yet accepted, and saves all four maps to a binary file after each change. Load
 * must run before any report: it resets the maps, restores the file, reads the leaderboard and
 * achievement definitions from a JSON resource, then authenticates. A report records a value
 * locally and then sends it through Unity's Social API, and a successful send removes it from the
 * pending map. After login, loading achievements triggers a throttled resend of every pending
 * entry.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames;

public class SocialManager
{
	private static readonly SocialManager instance;
	/// <summary>
	/// UTC ticks of the last resend; -1 means none yet, so the first CheckSendToReport always
	/// schedules one.
	/// </summary>
	protected long _lastSendReport = -1;
	public static SocialManager Instance { get{
		return instance;
	} }

	static SocialManager()
	{
	    instance = new SocialManager();
        FILE_NAME = "socialtobesent.bin"; 
	}
	
	/// <summary>
	/// Only Android, iPhone and the macOS editor reach the Social API; elsewhere reports are stored
	/// but never sent.
	/// </summary>
	public bool PlatformValid(){
		if(Application.platform == RuntimePlatform.Android){
			return true;
		}
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor){
			return true;
		}
		return false;
	}
	
	public void Authenticate(){
		if(!PlatformValid()){
			return;
		}
		
		if(Application.platform == RuntimePlatform.Android){
			// On Android the Google Play Games implementation is activated before
			// Social.localUser, so that it handles the authentication.
			PlayGamesPlatform.Activate();
		}
		
		Social.localUser.Authenticate(ProcessAuthentication);
	}
	
	private void ProcessAuthentication(bool success) {
        if (success)
        {
			// The achievements callback starts the resend of pending reports, so the pending map
			// is flushed only after a successful login.
			Social.LoadAchievements(ProcessLoadedAchievements);
        }
    }
	
	public void ShowLeaderboards(){
		Social.ShowLeaderboardUI();
	}
	
	public void ShowAchievements(){
		Social.ShowAchievementsUI();
	}
	
	/// <summary>
	/// Returns true only when a send was started. An id missing from the leaderboard definitions
	/// throws KeyNotFoundException. If the score does not beat the stored best and force is false,
	/// the call returns false unless a pending entry exists; in that case the pending value
	/// replaces the score when ScoreIsBetter ranks it higher.
	/// </summary>
	public bool ReportScore(long score, string leaderboardID, bool force = false){
		SocialItem socialItem = _leaderboards[leaderboardID];
		if(_bestScores.ContainsKey(leaderboardID)){
			if(!socialItem.ScoreIsBetter(score, (long)_bestScores[leaderboardID]) && !force){
				if(_scorestoretport.ContainsKey(leaderboardID)){
					if(socialItem.ScoreIsBetter((long)_scorestoretport[leaderboardID], score)){
						score = (long)_scorestoretport[leaderboardID];
					}
				}
				else{
					return false;
				}
			}
			_bestScores.Remove(leaderboardID);
		}
		
		// The chosen value becomes both the best and the pending entry and is saved before
		// sending, so a failed or unsupported send can be retried later by SendToReport.
		_bestScores.Add(leaderboardID, score);
		
		_scorestoretport.Remove(leaderboardID);
		_scorestoretport.Add(leaderboardID, score);
		Save();
		
		if(!PlatformValid()){
			return false;
		}
		
		// The callback runs later, and only on success does it drop the pending entry and save
		// again.
		Social.ReportScore(score, socialItem.GetPlatformId(), delegate(bool success) {
			if(success){
	            _scorestoretport.Remove(leaderboardID);
				Save();
			}
        });
		
		return true;
	}
	
	/// <summary>
	/// Follows the same flow as ReportScore, using AchievementIsBetter and the achievement maps.
	/// </summary>
	public bool ReportAchievement(double progress, string achievementID, bool force = false){
		SocialItem socialItem = _achievements[achievementID];
		if(_bestAchievements.ContainsKey(achievementID)){
			if(!socialItem.AchievementIsBetter(progress, _bestAchievements[achievementID]) && !force){
				if(_achievementstoretport.ContainsKey(achievementID)){
					if(socialItem.AchievementIsBetter(_achievementstoretport[achievementID], progress)){
						progress = _achievementstoretport[achievementID];
					}
				}
				else{
					return false;
				}
			}
			_bestAchievements.Remove(achievementID);
		}
		
		_bestAchievements.Add(achievementID, progress);
		
		_achievementstoretport.Remove(achievementID);
		_achievementstoretport.Add(achievementID, progress);
		Save();
		
		if(!PlatformValid()){
			return false;
		}
		
		Social.ReportProgress(socialItem.GetPlatformId(), progress, delegate(bool success) {
			if(success){
	            _achievementstoretport.Remove(achievementID);
				Save();
			}
        });
		
		return true;
	}
	
	protected void CheckSendToReport(){
		long currentTimeTicks = DateTime.UtcNow.Ticks;
        
		// 30 * 1000 * 10000 ticks is 30 seconds at 10,000 ticks per millisecond, so a resend is
		// scheduled at most once every 30 seconds.
		if(_lastSendReport == -1 || currentTimeTicks - _lastSendReport > 30 * 1000 * 10000){
	        _lastSendReport = currentTimeTicks;
			
		    Futile.instance.StartDelayedCallback(SendToReport, 2);
		}
	}
	
	protected void SendToReport(){
		_lastSendReport = DateTime.UtcNow.Ticks;
		
		// Iterates over a copy because ReportScore removes and re-adds keys in the pending map,
		// which would break enumeration of the live dictionary.
		Dictionary<string, double> dico = new Dictionary<string, double>(_scorestoretport);
	    foreach (KeyValuePair<string, double> item in dico)
	    {
			// force is false, but the existing pending entry stops each resend from being rejected
			// as not better.
			ReportScore((long)item.Value, item.Key);
		}
		
		dico = new Dictionary<string, double>(_achievementstoretport);
	    foreach (KeyValuePair<string, double> item in dico)
	    {
			ReportAchievement((long)item.Value, item.Key);
		}
	}
	
	private void ProcessLoadedAchievements(IAchievement[] achievements) {
		CheckSendToReport();
	}
	
	//save
	protected Dictionary<string, double> _bestScores;  
    protected Dictionary<string, double> _scorestoretport;  
    protected Dictionary<string, double> _bestAchievements;  
    protected Dictionary<string, double> _achievementstoretport;  
	
	protected Dictionary<string, SocialItem> _leaderboards;
	protected Dictionary<string, SocialItem> _achievements;
	
	static string FILE_NAME;
	
	//////////////////////////////////////////
	
    private SocialManager()
    {
    }
	
	/// <summary>
	/// Load calls this before restoring, so the definition maps start empty on each load.
	/// </summary>
	protected void Defaults(){
		_bestScores = new Dictionary<string, double>();
		_scorestoretport= new Dictionary<string, double>();
		_bestAchievements= new Dictionary<string, double>();
		_achievementstoretport= new Dictionary<string, double>();
		_leaderboards = new Dictionary<string, SocialItem>();
		_achievements = new Dictionary<string, SocialItem>();
	}

    public void Load() {
        byte[] bytes = FileUtils.Load(FILE_NAME);

        Defaults();

        if (bytes != null)
        {
            using (MemoryStream ms = new MemoryStream(bytes)){
                using (BinaryReader br = new BinaryReader(ms)){
                    DeserializeSuite(br);
                }
            }
        }
		
		// The definitions come from a JSON resource with 'leaderboards' and 'achievements' arrays;
		// a duplicate id makes Dictionary.Add throw.
		TextAsset json = (TextAsset)Resources.Load("Levels/Social", typeof(TextAsset));
		Dictionary<string, object> dico = MiniJsonExtensions.dictionaryFromJson(json.text);
		Resources.UnloadAsset(json);
		
		foreach (Dictionary<string, object> dataItem in (List<object>)dico["leaderboards"])
	    {
			SocialItem socialItem = new SocialItem(dataItem);
			_leaderboards.Add(socialItem.id, socialItem);
		}
		
		foreach (Dictionary<string, object> dataItem in (List<object>)dico["achievements"])
	    {
			SocialItem socialItem = new SocialItem(dataItem);
			_achievements.Add(socialItem.id, socialItem);
		}
		
		// Authentication runs only after the definitions are loaded, because its callback chain
		// ends in reports that look ids up.
		Authenticate();
    }

    public void Save() {
        using (MemoryStream ms = new MemoryStream()){
            using (BinaryWriter bw = new BinaryWriter(ms)){
                SerializeSuite(bw);
                FileUtils.Save(FILE_NAME, ms.ToArray());
            }
        }
    }

    /// <summary>
    /// Writes version 1 and then the four maps in a fixed order, which DeserializeSuite must read
    /// in the same order.
    /// </summary>
    public void SerializeSuite(BinaryWriter bw) {
        const int lastSaveVersion = 1;

        bw.Write(lastSaveVersion);
		
		BinaryUtils.Write(_bestScores, bw);
		BinaryUtils.Write(_scorestoretport, bw);
		BinaryUtils.Write(_bestAchievements, bw);
		BinaryUtils.Write(_achievementstoretport, bw);
	}

    public void DeserializeSuite(BinaryReader br) {
        int readSaveVersion = (int)br.ReadInt32();
		
		_bestScores = BinaryUtils.ReadDicoStringDouble(br);
		_scorestoretport = BinaryUtils.ReadDicoStringDouble(br);
		// A version 0 file holds no best-achievements map; that map then stays empty from
		// Defaults, and the next map read is the pending achievements.
		if(readSaveVersion >= 1){
			_bestAchievements = BinaryUtils.ReadDicoStringDouble(br);
		}
		_achievementstoretport = BinaryUtils.ReadDicoStringDouble(br);
	}
}
