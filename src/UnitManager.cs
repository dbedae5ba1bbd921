using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void WinLoseHandler(object sender);

/// <summary>
/// Keeps the battle's units through a UnitCounter. A side falls when its hero or portal dies; the
/// player's hero and portal are first offered a revive in PVE.
/// </summary>
public class UnitManager : MonoBehaviour
{
	public WinLoseHandler winLoseHandler;
	public Character homePortal;
	public Character enemyPortal;
	public GameObject waveResolver;

	private Hero summonedHero;
	private UnitCounter unitCounter;
	private bool playerFallen;
	private bool enemyFallen;
	private PlayerWinLose timeUpResult = PlayerWinLose.Normal;

	public Hero SummonedHero { get { return summonedHero; } }
	public Character HomePortal { get { return homePortal; } }
	public UnitCounter UnitCounter { get { return unitCounter; } }

	public void Awake()
	{
		unitCounter = new UnitCounter(new string[] { Manager.UserProfileManager.GetSelectedHero() });
	}

	/// <summary>
	/// The battle starts: items waiting for GameStart take effect.
	/// </summary>
	public void Start()
	{
		ItemManager itemManager = FindObjectOfType<ItemManager>();
		if (itemManager)
			itemManager.ItemEventListener(GameEventType.GameStart, this, new Hashtable());
	}

	public void AddUnit(Character unit)
	{
		unitCounter.AddSummonCounter(unit);
		if (unit is Hero && unit.UnitOwner == UnitOwner.Player)
			summonedHero = (Hero)unit;
	}

	public void UnitFallen(Character unit)
	{
		ReviveManager reviveManager = GetComponent<ReviveManager>();
		if ((unit == summonedHero || unit == homePortal) && reviveManager && Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE)
			reviveManager.StartReviveProcess(unit);
		else
			unit.ProcessRevive(false);
	}

	public void UnitDead(Character unit)
	{
		unitCounter.ReduceSummonCounter(unit);
		DropItemsManager dropItemsManager = GetComponent<DropItemsManager>();
		if (unit.UnitOwner == UnitOwner.Enemy && dropItemsManager)
			dropItemsManager.DropItem(unit);
		if (unit is Hero || unit == homePortal || unit == enemyPortal)
		{
			if (unit.UnitOwner == UnitOwner.Player)
				playerFallen = true;
			else
				enemyFallen = true;
			if (winLoseHandler != null)
				winLoseHandler(this);
		}
	}

	public PlayerWinLose CheckWinLose()
	{
		if (playerFallen)
			return enemyFallen ? PlayerWinLose.Draw : PlayerWinLose.Lose;
		return enemyFallen ? PlayerWinLose.Win : timeUpResult;
	}

	/// <summary>
	/// At time up the side with more kills wins; equal kills draw.
	/// </summary>
	public void ProcessTimeUp()
	{
		int diff = unitCounter.PlayerKillList.Count - unitCounter.EnemyKillList.Count;
		timeUpResult = diff > 0 ? PlayerWinLose.Win : (diff < 0 ? PlayerWinLose.Lose : PlayerWinLose.Draw);
	}

	public void BroadcastWinLoseEvent(UnitOwner owner, PlayerWinLose result)
	{
		foreach (Character unit in Units(owner))
			unit.winLose = result;
	}

	public void StopWaveResolver()
	{
		if (waveResolver)
			waveResolver.SetActive(false);
	}

	/// <summary>
	/// Every live unit stops: no more moving or taking damage.
	/// </summary>
	public void GameFinish()
	{
		foreach (Character unit in Units(UnitOwner.Player))
			unit.enabled = false;
		foreach (Character unit in Units(UnitOwner.Enemy))
			unit.enabled = false;
	}

	private IEnumerable<Character> Units(UnitOwner owner)
	{
		return (owner == UnitOwner.Player ? unitCounter.PlayerSpawnList : unitCounter.EnemySpawnList).Values;
	}
}
