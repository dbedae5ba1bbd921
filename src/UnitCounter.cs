/*
 * Tracks units spawned and killed on each side during a match, plus the player's count of living
 * units per summon key, which caps how many of certain units can be alive at once.
 * AddSummonCounter on spawn and ReduceSummonCounter on death keep the spawn lists, keyed by
 * SummonName, in step with the per-key counts. IsValidSpwan compares those counts with the caps
 * built from the hero keys. The kill lists feed CalculatePVPAward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitCounter 
{
	private string[] summonHeroKey;
	/// <summary>
	/// Cap per summon key. Only the hero-key constructor fills it, so a counter made with the
	/// default constructor restricts nothing.
	/// </summary>
	private Dictionary<string, int> restrictSummonDict;
	private Dictionary<string, int> playerSummonDict;
	private Dictionary<string, Character> playerSpawnList;
	private Dictionary<string, Character> enemySpawnList;
	private Dictionary<string, Character> playerKillList;
	private Dictionary<string, Character> enemyKillList;
	private int playerSummonCount;
	private int enemySummonCount;

	public UnitCounter() 
	{
		restrictSummonDict = new Dictionary<string, int> ();
		playerSummonDict = new Dictionary<string, int> ();
		
		playerSpawnList = new Dictionary<string, Character> ();
		enemySpawnList = new Dictionary<string, Character> ();
		
		playerKillList = new Dictionary<string, Character> ();
		enemyKillList = new Dictionary<string, Character> ();
		
		playerSummonCount = 0;
		enemySummonCount = 0;
	}

	public UnitCounter(string[] summonHeroKey) 
	{
		restrictSummonDict = new Dictionary<string, int> ();
		playerSummonDict = new Dictionary<string, int> ();
		
		playerSpawnList = new Dictionary<string, Character> ();
		enemySpawnList = new Dictionary<string, Character> ();
		
		playerKillList = new Dictionary<string, Character> ();
		enemyKillList = new Dictionary<string, Character> ();

		playerSummonCount = 0;
		enemySummonCount = 0;

		this.summonHeroKey = summonHeroKey;
		SetupRestrictSummonDict ();
	}
	
	public Dictionary<string, Character> EnemyKillList {
		get {
			return enemyKillList;
		}
		set {
			enemyKillList = value;
		}
	}
	
	public Dictionary<string, Character> PlayerKillList {
		get {
			return playerKillList;
		}
		set {
			playerKillList = value;
		}
	}
	
	public int EnemySummonCount {
		get {
			return enemySummonCount;
		}
		set {
			enemySummonCount = value;
		}
	}
	
	public int PlayerSummonCount {
		get {
			return playerSummonCount;
		}
		set {
			playerSummonCount = value;
		}
	}
	
	public string[] SummonHeroKey {
		get {
			return summonHeroKey;
		}
		set {
			summonHeroKey = value;
		}
	}
	
	public Dictionary<string, Character> EnemySpawnList {
		get {
			return enemySpawnList;
		}
		set {
			enemySpawnList = value;
		}
	}
	
	public Dictionary<string, Character> PlayerSpawnList {
		get {
			return playerSpawnList;
		}
		set {
			playerSpawnList = value;
		}
	}
	
	public Dictionary<string, int> PlayerSummonDict {
		get {
			return playerSummonDict;
		}
		set {
			playerSummonDict = value;
		}
	}
	
	public Dictionary<string, int> RestictSummonDict {
		get {
			return restrictSummonDict;
		}
		set {
			restrictSummonDict = value;
		}
	}

	/// <summary>
	/// Each hero key, plus "Haagenti", is capped at one living unit. A hero key listed twice makes
	/// Add throw.
	/// </summary>
	private void SetupRestrictSummonDict()
	{
		foreach( string heroKey in summonHeroKey )
		{
			restrictSummonDict.Add(heroKey, 1);
		}
		restrictSummonDict.Add ("Haagenti", 1);
	}

	/// <summary>
	/// Blocks only a capped key whose living count has reached its cap: with cap 1 and one alive it
	/// returns false. Keys that are uncapped or have none alive pass.
	/// </summary>
	public bool IsValidSpwan( string summonKey )
	{
		bool validSpwan = true;
		if( restrictSummonDict.ContainsKey(summonKey) 
		   && playerSummonDict.ContainsKey(summonKey) 
		   && restrictSummonDict[summonKey] <= playerSummonDict[summonKey] )
		{
			validSpwan = false;
		}
		return validSpwan;
	}
	
	/// <summary>
	/// Dictionary.Add throws if another unit with the same SummonName is still listed. Enemy spawns
	/// are not counted per key.
	/// </summary>
	public bool AddSummonCounter( Character character )
	{
		if (character.UnitOwner == UnitOwner.Player) 
		{
			playerSpawnList.Add (character.SummonName, character);

			if( playerSummonDict.ContainsKey(character.SummonKey) )
			{						
				playerSummonDict[character.SummonKey]++;
			}else
			{
				playerSummonDict.Add(character.SummonKey,1);					
			}
			playerSummonCount++;
		}
		else 
		{
			enemySpawnList.Add (character.SummonName, character);
			enemySummonCount++;
		}
		return true;
	}
	
	/// <summary>
	/// A player unit's death is credited to the enemy's kill list, and an enemy's death to the
	/// player's. A name reported dead twice throws on Add. A per-key count is removed when it
	/// reaches zero, so ContainsKey in IsValidSpwan reflects only living units.
	/// </summary>
	public bool ReduceSummonCounter( Character character )	
	{
		if (character.UnitOwner == UnitOwner.Player) 
		{
			enemyKillList.Add (character.SummonName, character);
			if (playerSpawnList.ContainsKey (character.SummonName)) 
			{
				playerSpawnList.Remove (character.SummonName);

				if( playerSummonDict.ContainsKey(character.SummonKey) )
				{
					playerSummonDict[character.SummonKey]--;
					if( playerSummonDict[character.SummonKey] == 0 )
					{
						playerSummonDict.Remove(character.SummonKey);
					}
				}else 
				{
					Assertion.Assert(false, "Dead Unit " + character.SummonName + " cant find in Summon Dict");
				}
			}
		} 
		else
		{
			playerKillList.Add ( character.SummonName, character );
			if (enemySpawnList.ContainsKey (character.SummonName)) 
			{
				enemySpawnList.Remove (character.SummonName);
			}
		}
		return true;
	}

	/// <summary>
	/// Own kills minus the opponent's kills, floored at 0. With 7 player kills and 4 enemy kills,
	/// the player gets 3 and the enemy gets 0.
	/// </summary>
	public int CalculatePVPAward( UnitOwner unitOwner )
	{
		List<int> killCounts = new List<int>();
		killCounts.Add( playerKillList.Count );
		killCounts.Add( enemyKillList.Count );

		if( unitOwner == UnitOwner.Player )
		{
			return Math.Max( 0, killCounts[0] - killCounts[1]);
		}
		return Math.Max( 0, killCounts[1] - killCounts[0]);
	}
}
