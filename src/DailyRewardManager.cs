using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Daily login gifts: one a calendar day, day 1 to 7 over consecutive days; a missed day or the end
/// of day 7 starts again at day 1. The last grant is kept in PlayerPrefs as "yyyyMMdd,day".
/// </summary>
public class DailyRewardManager : MonoBehaviour
{
	public const string KEY_LAST_GIFT = "DailyRewardLastGift";

	private static string DateKey(int daysFromToday)
	{
		return DateTime.Today.AddDays(daysFromToday).ToString("yyyyMMdd");
	}

	/// <summary>
	/// [date, day] of the last grant; ["", "0"] before the first.
	/// </summary>
	private string[] LastGift()
	{
		return (PlayerPrefs.GetString(KEY_LAST_GIFT) + ",0").Split(',');
	}

	/// <summary>
	/// The day whose gift is due, or the day granted today.
	/// </summary>
	public int AwardGift
	{
		get
		{
			string[] last = LastGift();
			int day = int.Parse(last[1]);
			if (last[0] == DateKey(0))
			{
				return day;
			}
			if (last[0] == DateKey(-1) && day < 7)
			{
				return day + 1;
			}
			return 1;
		}
	}

	public bool HasDailyReward()
	{
		return LastGift()[0] != DateKey(0);
	}

	/// <summary>
	/// The seven day cards with today's highlighted; only its OK button (no close) grants the gift.
	/// </summary>
	public void ShowDailyRewardPopup()
	{
		Hashtable data = new Hashtable();
		data.Add("Title", " ");
		data.Add("OKButtonLabel", Localization.instance.Get("txt_OK"));
		data.Add("CloseButtonVisible", "False");

		Definition def = new Definition(((int)PopupType.DailyReward).ToString());
		def.AttributeMap = data;
		Manager.PopupManager.ShowPopup(DailyRewardResponse, def);
	}

	private void DailyRewardResponse(PopupResponse response)
	{
		if (response == PopupResponse.Confirm && HasDailyReward())
		{
			int day = AwardGift;
			Grant(Manager.GiftConfig.GetDefinitionByInternalKey(day.ToString()));
			PlayerPrefs.SetString(KEY_LAST_GIFT, DateKey(0) + "," + day);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Grants a pending reward (a gift configuration key) and shows what it gave.
	/// </summary>
	public void ShowRewardPopup(string rewardKey)
	{
		Definition giftDef = Manager.GiftConfig.GetDefinitionByInternalKey(rewardKey);
		Manager.UserProfileManager.PendRewardList.Remove(rewardKey);
		Grant(giftDef);

		Localization loc = Localization.instance;
		Hashtable data = new Hashtable();
		data.Add("Title", " ");
		data.Add("Message", loc.Get("txt_Coins") + " X " + Qty(giftDef, "Cookies") + "  " + loc.Get("txt_Gems") + " X " + Qty(giftDef, "Gems"));
		data.Add("OKButtonLabel", loc.Get("txt_OK"));

		Definition def = new Definition(((int)PopupType.Massage).ToString());
		def.AttributeMap = data;
		Manager.PopupManager.ShowPopup(null, def);
	}

	private void Grant(Definition giftDef)
	{
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		profile.Coins += Qty(giftDef, "Cookies");
		profile.Gems += Qty(giftDef, "Gems");
		profile.SaveUserProfile();
	}

	/// <summary>
	/// A gift may leave out Cookies or Gems.
	/// </summary>
	private int Qty(Definition giftDef, string key)
	{
		return giftDef.AttributeMap[key] != null ? int.Parse(giftDef.GetAttributeValue(key)) : 0;
	}
}
