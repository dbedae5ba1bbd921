/*
 * Wraps the MunerisSdk: availability flags and the banner are read straight from it, most other
 * actions become text requests, and purchases and the gem exchange change the selected profile and
 * save it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Muneris;

/// <summary>
/// The game's wrapper over the ad, offer and billing SDK, a component of the Manager object.
/// </summary>
public class MunerisController : MonoBehaviour
{
	public const string KEY_BANNER_URL = "bannerUrl";
	public const string KEY_BANNER_IMG_URL = "bannerImgUrl";

	private const int COOKIES_PER_GEM = 100;

	/// <summary>
	/// Filled by Instance on first read and reused afterwards.
	/// </summary>
	private static MunerisController instance;

	public static MunerisController Instance
	{
		get
		{
			if (instance == null)
			{
				// LoadManager runs before the search; the MunerisController on the found Manager
				// object is then cached, so later reads skip the search.
				Manager.LoadManager();
				instance = FindObjectOfType<Manager>().GetComponent<MunerisController>();
			}
			return instance;
		}
	}

	public bool IsSpecialSale
	{
		get { return MunerisSdk.SpecialSale; }
	}

	public bool HasRewardVideo()
	{
		return MunerisSdk.RewardVideo;
	}

	public bool HasOfferwall()
	{
		return MunerisSdk.Offerwall;
	}

	public Dictionary<string, string> GetAdvBanner()
	{
		// A copy, so a caller's changes do not reach the SDK's banner map.
		return new Dictionary<string, string>(MunerisSdk.Banner);
	}

	public void CheckMessages()
	{
		foreach (string message in MunerisSdk.CheckMessages())
		{
			Debug.Log("Muneris message: " + message);
		}
	}

	public void CompleteAction(string actionName)
	{
		MunerisSdk.Request("CompleteAction " + actionName);
	}

	public void LoadAdsWithScene(Scene scene)
	{
		// The scene's enum name is appended to the request text, e.g. "LoadAds UpgradeMenu".
		MunerisSdk.Request("LoadAds " + scene);
	}

	public void ShowMoreApps()
	{
		MunerisSdk.Request("ShowMoreApps");
	}

	public void ShowPrivacyPolicy()
	{
		MunerisSdk.Request("ShowPrivacyPolicy");
	}

	public void ShowCustomerSupport()
	{
		MunerisSdk.Request("ShowCustomerSupport");
	}

	public void LoadRewardVideo()
	{
		MunerisSdk.Request("LoadRewardVideo");
	}

	public void LoadOfferWall()
	{
		MunerisSdk.Request("LoadOfferWall");
	}

	/// <summary>
	/// The gems leave the selected profile and come back as cookies, 100 for each gem.
	/// </summary>
	public void TransferGemToCookie(int gems)
	{
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		// E.g. 3 gems: Gems drops by 3 and Coins, which hold the cookies, rises by 300.
		profile.Gems -= gems;
		profile.Coins += gems * COOKIES_PER_GEM;
		profile.SaveUserProfile();
	}

	/// <summary>
	/// Only a paid answer from the billing SDK grants the package.
	/// </summary>
	public void PurchasePackage(string packageKey)
	{
		MunerisSdk.Purchase(packageKey, delegate(bool paid)
		{
			if (paid)
			{
				GrantPackage(packageKey);
			}
		});
	}

	private void GrantPackage(string packageKey)
	{
		Definition packageDef = Manager.PackageConfig.GetDefinitionByInternalKey(packageKey);
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		// Enum.Parse throws if unitType is not exactly a BuyUnit name.
		BuyUnit unit = (BuyUnit)Enum.Parse(typeof(BuyUnit), packageDef.GetAttributeValue("unitType"));

		// Both adds qtyCoins and qtyGems; Gems adds quantity to Gems; Coins and Cookies both reach
		// the else branch and add quantity to Coins.
		if (unit == BuyUnit.Both)
		{
			profile.Coins += int.Parse(packageDef.GetAttributeValue("qtyCoins"));
			profile.Gems += int.Parse(packageDef.GetAttributeValue("qtyGems"));
		}
		else if (unit == BuyUnit.Gems)
		{
			profile.Gems += int.Parse(packageDef.GetAttributeValue("quantity"));
		}
		else
		{
			profile.Coins += int.Parse(packageDef.GetAttributeValue("quantity"));
		}
		profile.SaveUserProfile();
	}
}
