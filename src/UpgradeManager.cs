using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spends the selected profile's cookies (coins) or gems.
/// </summary>
public class UpgradeManager : MonoBehaviour
{
	/// <summary>
	/// Takes the price and saves; returns the balance left, below zero when the price was more than
	/// the player had (the caller then pays it back with -price).
	/// </summary>
	public int Purchase(BuyUnit unit, int price)
	{
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		int left;
		if (unit == BuyUnit.Gems)
		{
			profile.Gems -= price;
			left = profile.Gems;
		}
		else
		{
			profile.Coins -= price;
			left = profile.Coins;
		}
		profile.SaveUserProfile();
		return left;
	}

	/// <summary>
	/// Buys one of the item at its upgradePrice in gems into the in-game or before-game stock.
	/// </summary>
	public bool PurchaseItem(string itemKey)
	{
		Definition itemDef = Manager.ItemConfig.GetDefinitionByInternalKey(itemKey);
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		int price = int.Parse(itemDef.GetAttributeValue("upgradePrice"));
		if (profile.Gems < price)
		{
			return false;
		}

		Dictionary<string, int> stock = itemDef.GetAttributeValue("itemType") == "BeforeGame" ? profile.BeforeGameItemQty : profile.InGameItemQty;
		int qty;
		stock.TryGetValue(itemKey, out qty);
		stock[itemKey] = qty + 1;

		// Purchase saves the whole profile, stocks included.
		Purchase(BuyUnit.Gems, price);
		return true;
	}
}
