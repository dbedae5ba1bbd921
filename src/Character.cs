using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A battle unit. Its drop tables come from its army or environment unit definition (unitKey):
/// each child definition with a "quantity" is a basic drop (Coins, Gems, MP), any other child a
/// limited item, both with their "prob".
/// </summary>
public class Character : MonoBehaviour
{
	public enum Direction
	{
		None,
		Left,
		Right
	}

	private static int summonCount;

	public string unitKey;
	public UnitOwner unitOwner;
	private float maxHp = 100f;
	public float moveSpeed = 2f;
	public Direction moveDirection;
	public PlayerWinLose winLose;

	private string summonName;
	private float hp;
	private bool dead;
	private UnitManager unitManager;
	private Dictionary<string, float> itemList = new Dictionary<string, float>();
	private Dictionary<string, Dictionary<string, string>> basicItemDict = new Dictionary<string, Dictionary<string, string>>();

	public string SummonName { get { return summonName; } }
	public string SummonKey { get { return unitKey; } }
	public UnitOwner UnitOwner { get { return unitOwner; } }
	public float MaxHp { get { return maxHp; } }
	public float Hp { get { return hp; } set { hp = value; } }
	public Dictionary<string, float> ItemList { get { return itemList; } }
	public Dictionary<string, Dictionary<string, string>> BasicItemDict { get { return basicItemDict; } }

	public void Awake()
	{
		summonName = unitKey + "_" + (++summonCount);
		hp = maxHp;
		Definition def = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(unitKey) ?? Manager.EnvUnitConfig.GetDefinitionByInternalKey(unitKey);
		if (def == null)
			return;
		foreach (Definition drop in def.ChildObjectMap.Values)
		{
			if (drop.AttributeMap["quantity"] != null)
				basicItemDict.Add(drop.Key, new Dictionary<string, string> { { "prob", drop.GetAttributeValue("prob") }, { "quantity", drop.GetAttributeValue("quantity") } });
			else
				itemList.Add(drop.Key, float.Parse(drop.GetAttributeValue("prob"), CultureInfo.InvariantCulture));
		}
	}

	public void Start()
	{
		unitManager = FindObjectOfType<UnitManager>();
		if (unitManager)
			unitManager.AddUnit(this);
	}

	public void Update()
	{
		if (moveDirection == Direction.None)
			return;
		Vector3 pos = transform.position;
		pos.x += (moveDirection == Direction.Right ? moveSpeed : -moveSpeed) * Time.deltaTime;
		transform.position = pos;
	}

	/// <summary>
	/// No damage while disabled (the game has finished), fallen or under an InvincibleBuff; at 0 Hp
	/// the unit falls and the UnitManager decides on a revive.
	/// </summary>
	public void TakeDamage(float damage)
	{
		if (!enabled || hp <= 0 || GetComponent<InvincibleBuff>())
			return;
		hp -= damage;
		if (hp <= 0)
		{
			if (unitManager)
				unitManager.UnitFallen(this);
			else
				ProcessRevive(false);
		}
	}

	public void ProcessRevive(bool revived)
	{
		if (revived)
		{
			hp = maxHp;
		}
		else if (!dead)
		{
			dead = true;
			if (unitManager)
				unitManager.UnitDead(this);
			Destroy(gameObject);
		}
	}
}
