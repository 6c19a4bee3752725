/*
 * Shared ad manager with no providers attached, which reports that rewarded video is never
 * available and does not catch touches.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// My ads manager.
/// </summary>
public class MyAdsManager : AdManager
{
	private static readonly MyAdsManager instance;
	
	List<AdManager> _adManagers;

	private static bool _inited;

	static MyAdsManager()
	{
		instance = new MyAdsManager();
		_inited = false;
	}

	private MyAdsManager()
	{
		_adManagers = new List<AdManager>();
	}

	public static MyAdsManager Instance
	{
		get
		{
			return instance;
		}
	}
	public void Init() {
		if (!_inited) {
			// Only records that Init ran; calling it again does nothing.
			_inited = true;
		}
	}

	public bool CatchesTouches() {
		return false;
	}
	
	public bool IsRewardedVideoAvailable() {
		return false;
	}
	
	public bool ShowRewardedVideo() {
		Debug.Log("MyAdsManager ShowRewardedVideo False");
		// Always fails, matching IsRewardedVideoAvailable.
		return false;
	}
}
