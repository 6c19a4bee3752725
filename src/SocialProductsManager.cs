/*
 * Singleton that builds a fixed list of four social actions, each rewarding one credit, and
 * reports which of them remain undone.
 */
using System.Collections.Generic;

public class SocialProductsManager
{
	private static readonly SocialProductsManager instance;
	private List<SocialProduct> _products;
	public static SocialProductsManager Instance { get{
		return instance;
	} }

	static SocialProductsManager()
	{
	    instance = new SocialProductsManager();
	}
	
	private SocialProductsManager(){
		_products = new List<SocialProduct>();
		_products.Add(new SocialProduct("Follow us", PageCredits.TwitterUrl(), 1, "Follow @BoneSwiper on twitter to earn 1 rewind credit?"));
		_products.Add(new SocialProduct("Like us", PageCredits.FacebookUrl(), 1, "Like MiriMex's page on Facebook to earn 1 rewind credit?"));
		_products.Add(new SocialProduct("Newsletter", PageCredits.NewsletterUrl(), 1, "Subscribe to our newsletter to earn 1 rewind credit?"));
		_products.Add(new SocialProduct("Rate game", PageCredits.RateUrl(), 1, "Rate BoneSwiper on the store to earn 1 rewind credit?"));
	}
	
	/// <summary>
	/// isDone is re-evaluated on every call, so an action whose 30-day window has passed turns this
	/// false again.
	/// </summary>
	public bool IsAllDone(){
		foreach (SocialProduct socialProduct in _products){
			if(!socialProduct.isDone){
				return false;
			}
		}
		return true;
	}
	
	public List<SocialProduct> GetProducts(bool onlyIfNotDone = false){
        if (onlyIfNotDone)
        {
			List<SocialProduct> list = new List<SocialProduct>();
			foreach (SocialProduct socialProduct in _products){
				if(!socialProduct.isDone){
					list.Add(socialProduct);
				}
			}
			return list;
			
		}
		
		// The unfiltered call returns the internal list itself, so a caller that changes it
		// changes the manager's list; the filtered call builds a new list.
		return _products;
	}
}
