using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Saved progress of one hero, kept in PlayerPrefs under keys that start with the hero key, e.g.
/// "Hero1_Coins". GameMode and ActivatedItem live for the session only.
/// </summary>
public class UserProfile
{
	private const int MAX_DUNGEON = 20;

	public readonly string HeroKey;
	public GamePlayMode GameMode = GamePlayMode.None;
	public int CurrentDungeon, CurrentStage, UnlockNotificationDungeon, Coins, Gems;
	public bool isPassedTutorial, isWatchedOpening;

	/// <summary>
	/// Furthest unlocked stage per dungeon: 0 while the dungeon is locked, stages below it are
	/// cleared, and more than the dungeon's stage count means it is finished.
	/// </summary>
	public int[] LevelProgress;
	public Dictionary<string, int> InGameItemQty, BeforeGameItemQty;
	public List<string> ActivatedItem = new List<string>();

	/// <summary>
	/// Loadout for PVP: summon army (the first two are the auto-summoned units, "Lock" a locked
	/// slot), special attacks, and the level of each unit, skill and "MP".
	/// </summary>
	public List<string> SummonArmy, SelectedSP;
	public Dictionary<string, int> UnitLevel;

	/// <summary>
	/// With useDefaults the profile starts from the first-run values and ignores what is saved.
	/// </summary>
	public UserProfile(string heroKey, bool useDefaults)
	{
		HeroKey = heroKey;
		Load(useDefaults);
	}

	public int HeroLevel
	{
		get { return UnitLevel[HeroKey]; }
	}

	public void ReloadUserProfile()
	{
		Load(false);
	}

	private void Load(bool useDefaults)
	{
		Func<string, string, string> get = (key, defaultValue) => useDefaults ? defaultValue : PlayerPrefs.GetString(HeroKey + "_" + key, defaultValue);
		// Hero1 has the skills HEROSP01 and 02, Hero2 05 and 06, Hero3 09 and 10.
		int sp = int.Parse(HeroKey.Substring(4)) * 4 - 3;
		string skills = "HEROSP" + sp.ToString("00") + ",HEROSP" + (sp + 1).ToString("00");

		CurrentDungeon = int.Parse(get("CurrentDungeon", "1"));
		CurrentStage = int.Parse(get("CurrentStage", "1"));
		UnlockNotificationDungeon = int.Parse(get("UnlockNotificationDungeon", "0"));
		Coins = int.Parse(get("Coins", "0"));
		Gems = int.Parse(get("Gems", "0"));
		isPassedTutorial = bool.Parse(get("isPassedTutorial", "False"));
		isWatchedOpening = bool.Parse(get("isWatchedOpening", "False"));
		LevelProgress = new int[MAX_DUNGEON + 1];
		string[] progress = get("LevelProgress", "0,1").Split(',');
		for (int i = 0; i < progress.Length; i++)
		{
			LevelProgress[i] = int.Parse(progress[i]);
		}
		InGameItemQty = ToDict(get("InGameItemQty", "CI06_SuperArmorPotion:0,CI17_RevivePotion:0,CI21_FreezeMP:0,CI22_SummonCoolDown:0,CI23_SkillSpeedUp:0,CI24_FreezeSkill:0,CI25_SpeedPotion:0"));
		BeforeGameItemQty = ToDict(get("BeforeGameItemQty", "CI09_LuckyPotion:0,CI20_EPPotion:0"));
		SummonArmy = ToList(get("SummonArmy", HeroKey + ",G01,G02,G03,Lock"));
		SelectedSP = ToList(get("SelectedSP", skills));
		UnitLevel = ToDict(get("UnitLevel", (HeroKey + ",G01,G02,G03,MP," + skills).Replace(",", ":1,") + ":1"));
	}

	public void SaveUserProfile()
	{
		Set("CurrentDungeon", CurrentDungeon);
		Set("CurrentStage", CurrentStage);
		Set("UnlockNotificationDungeon", UnlockNotificationDungeon);
		Set("Coins", Coins);
		Set("Gems", Gems);
		Set("isPassedTutorial", isPassedTutorial);
		Set("isWatchedOpening", isWatchedOpening);
		Set("LevelProgress", string.Join(",", LevelProgress));
		Set("SummonArmy", string.Join(",", SummonArmy));
		Set("SelectedSP", string.Join(",", SelectedSP));
		Set("UnitLevel", ToText(UnitLevel));
		Set("InGameItemQty", ToText(InGameItemQty));
		SaveBeforeGameItemQty();
	}

	public void SaveInGameQty()
	{
		Set("InGameItemQty", ToText(InGameItemQty));
		PlayerPrefs.Save();
	}

	public void SaveBeforeGameItemQty()
	{
		Set("BeforeGameItemQty", ToText(BeforeGameItemQty));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Dungeon 1 starts unlocked; a later one is unlocked once its LevelProgress is set (bought),
	/// or once the dungeon before it is finished.
	/// </summary>
	public bool IsDungeonUnlocked(int dungeon)
	{
		return LevelProgress[dungeon] > 0
			|| dungeon > 1 && LevelProgress[dungeon - 1] > Manager.DungeonConfig.GetTotalStages(dungeon - 1);
	}

	public bool IsStageUnlocked(int dungeon, int stage)
	{
		return IsDungeonUnlocked(dungeon) && stage <= Math.Max(LevelProgress[dungeon], 1);
	}

	public int GetLastDungeon()
	{
		int last = 1;
		for (int d = 2; d <= Manager.DungeonConfig.GetTotalDungeons(); d++)
		{
			if (IsDungeonUnlocked(d)) last = d;
		}
		return last;
	}

	public int GetLastStage(int dungeon)
	{
		return Math.Min(Math.Max(LevelProgress[dungeon], 1), Manager.DungeonConfig.GetTotalStages(dungeon));
	}

	/// <summary>
	/// True when the current stage was cleared before.
	/// </summary>
	public bool IsReplay()
	{
		return CurrentStage < LevelProgress[CurrentDungeon];
	}

	private void Set(string key, object value)
	{
		PlayerPrefs.SetString(HeroKey + "_" + key, value.ToString());
	}

	private static List<string> ToList(string text)
	{
		return text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
	}

	private static Dictionary<string, int> ToDict(string text)
	{
		return ToList(text).Select(pair => pair.Split(':')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1]));
	}

	private static string ToText(Dictionary<string, int> dict)
	{
		return string.Join(",", dict.Select(kv => kv.Key + ":" + kv.Value));
	}
}
