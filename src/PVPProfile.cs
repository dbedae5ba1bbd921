using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loadout of one PVP player as the lobby sends it to the opponent: hero, name, picture, mana
/// level, summon army, special attacks and slot items, with the levels of units and skills.
/// </summary>
public class PVPProfile
{
	public string HeroKey;
	public string PlayerName;
	public string PlayerPic = string.Empty;
	public int MpData;
	public List<string> SelectedSummonArmy, SelectedSP;
	public List<string> SelectedItem = new List<string>();
	public Dictionary<string, int> SelectedSummonArmyLevel = new Dictionary<string, int>();
	public Dictionary<string, int> SelectedSPLevel = new Dictionary<string, int>();

	/// <summary>
	/// The local player's loadout: the profile's army and skills, and the slot items in stock.
	/// </summary>
	public PVPProfile(UserProfile profile) : this(profile, Manager.NetworkEventManager.PlayerName, false)
	{
	}

	/// <summary>
	/// The computer opponent of FakePVP, posing as a player: a hero with its first-run loadout
	/// (a random one with randomHero), and every slot item with withItems.
	/// </summary>
	public PVPProfile(bool randomHero, bool withItems)
		: this(new UserProfile("Hero" + (randomHero ? Random.Range(1, 4) : 1), true), "Player" + Random.Range(1000, 10000), withItems)
	{
	}

	private PVPProfile(UserProfile profile, string playerName, bool allItems)
	{
		HeroKey = profile.HeroKey;
		PlayerName = playerName;
		MpData = profile.UnitLevel["MP"];
		SelectedSummonArmy = new List<string>(profile.SummonArmy);
		SelectedSP = new List<string>(profile.SelectedSP);
		foreach (string key in SelectedSummonArmy)
		{
			SelectedSummonArmyLevel[key] = Level(profile, key);
		}
		foreach (string key in SelectedSP)
		{
			SelectedSPLevel[key] = Level(profile, key);
		}
		foreach (KeyValuePair<string, int> item in profile.InGameItemQty)
		{
			if (allItems || item.Value > 0) SelectedItem.Add(item.Key);
		}
	}

	private static int Level(UserProfile profile, string key)
	{
		int level;
		profile.UnitLevel.TryGetValue(key, out level);
		return level;
	}
}
