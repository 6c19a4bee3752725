/*
 * A social action that grants credits once and opens a link, with its completion and time stored
 * in PlayerPrefs under keys built from the title.
 */
using UnityEngine;

public class SocialProduct
{
	public string title;
	public string actionUrl;
	public string confirmMessage;
	public int reward;
	
	public SocialProduct(string title_, string actionUrl_, int reward_, string confirmMessage_)
	{
		title = title_;
		actionUrl = actionUrl_;
		reward = reward_;
		confirmMessage = confirmMessage_;
	}
	
	public void DoAction(){
		// Credits are granted only while the action is not done, so repeating it within the window
		// just reopens the link.
		if(!isDone){
			PlayerPrefs.SetInt("soc_"+title, 1);
			PlayerPrefs.SetFloat("soc_time_"+title, (float)TimeUtils.DateTimeToUnixTimestamp());
            ProductsManager.Instance.AddCredits(reward);
		}
		
		Application.OpenURL(actionUrl);
	}
	
	public bool isDone{
		get{
			if(PlayerPrefs.HasKey("soc_"+title)){
				if(PlayerPrefs.GetInt("soc_"+title) == 1){
					if(PlayerPrefs.HasKey("soc_time_"+title)){
						float lastTime = PlayerPrefs.GetFloat("soc_time_"+title);
						float now = (float)TimeUtils.DateTimeToUnixTimestamp();
						// 2592000 seconds is 30 days; after that the action counts as not done and
						// can reward again. A missing time key means it stays done.
						if(now - lastTime > 2592000 * 1){
							return false;
						}
					}
					return true;
				}
			}
			return false;
		}
	}
	
	public string RewardOrDoneText(string currencySingular="credit", string currencyPlurar = "credits")
	{
	    if (isDone)
	    {
	        return "Done";
	    }
        
	    // For example, reward 1 gives "+1 credit" and reward 2 gives "+2 credits".
	    return "+" + reward + " " + (reward == 1 ? currencySingular : currencyPlurar);
	}
}
