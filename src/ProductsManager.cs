/*
 * Shared holder of the player's credit balance, stored in PlayerPrefs under "credits".
 */
using UnityEngine;

/// <summary>
/// Products manager.
/// </summary>
public class ProductsManager
{
	private static readonly ProductsManager instance;

	static ProductsManager()
	{
		instance = new ProductsManager();
	}

	private ProductsManager()
	{
	}

	public static ProductsManager Instance
	{
		get
		{
			return instance;
		}
	}

	public int credits {
		get {
			if (PlayerPrefs.HasKey("credits")) {
				return PlayerPrefs.GetInt("credits");
			}
			else {
				// With no stored key, the balance reads as 3.
				return 3;
			}
		}
	}

	public void AddCredits(int amount) {
		// Example: with no key, AddCredits(2) stores 5. A negative amount subtracts.
		PlayerPrefs.SetInt("credits", credits + amount);
	}
}
