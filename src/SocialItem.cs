/*
 * Achievement or leaderboard description built from one JSON entry, with separate store ids for
 * Apple and Android platforms and a type that sets which way scores compare.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Record an achievement or a leaderboard informations.
/// </summary>
public class SocialItem
{
	public string id;
	public string name;
	public string description;
	public string iOS_id;
	public string android_id;
	public SocialItemType type;

	public SocialItem(Dictionary<string, object> jsonItem)
	{
		// "id", "name", "type", "iOS_id" and "android_id" are required; only "description" may be
		// absent.
		id = jsonItem["id"].ToString();
		name = jsonItem["name"].ToString();
		if (jsonItem.ContainsKey("description"))
		{
			description = jsonItem["description"].ToString();
		}
		else
		{
			description = string.Empty;
		}

		string str = jsonItem["type"].ToString();
		type = CodeUtils.ParseEnum<SocialItemType>(str);

		iOS_id = jsonItem["iOS_id"].ToString();
		android_id = jsonItem["android_id"].ToString();
	}

	public string GetPlatformId()
	{
		string socialItemId = null;
		// iPhone and macOS players use the Apple id and Android uses the Android id; any other
		// platform gets null.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			socialItemId = iOS_id;
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			socialItemId = android_id;
		}
		return socialItemId;
	}
	
	public bool ScoreIsBetter(long better, long than) {
		// For LowIsBetter items a smaller score wins, so 10 beats 12; for other types a larger
		// score wins.
		if (type == SocialItemType.LowIsBetter) {
			return better < than;
		}
		else {
			return better > than;
		}
	}
	
	public bool ScoreIsBetterOrEqual(long better, long than) {
		if (type == SocialItemType.LowIsBetter) {
			return better <= than;
		}
		else {
			return better >= than;
		}
	}
	
	public bool AchievementIsBetter(double better, double than) {
		// Achievement progress always counts higher as better, whatever the type.
		return better > than;
	}
	
	public bool AchievementIsBetterOrEqual(double better, double than) {
		return better >= than;
	}
}
