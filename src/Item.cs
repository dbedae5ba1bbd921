using System.Collections;
using System.Globalization;
using UnityEngine;

public delegate void ItemPickHandler(Item sender);

/// <summary>
/// Item category ("itemType" of an item definition).
/// </summary>
public enum ItemType
{
	Drop,
	InGame,
	BeforeGame
}

/// <summary>
/// Game event an item reacts to ("eventTime" of an item definition).
/// </summary>
public enum GameEventType
{
	GameStart,
	PlayerPressItem
}

/// <summary>
/// An item: a pickup on the battlefield (picked by a tap or by auto-collect) or a used item whose
/// effect TriggerEffect applies. The item classes are named by the item definitions' itemClass.
/// </summary>
public class Item : MonoBehaviour
{
	public event ItemPickHandler itemPickEvent;

	public float affectedValue;

	private Definition itemDef;

	public Definition ItemDef
	{
		get { return itemDef; }
		set
		{
			itemDef = value;
			affectedValue = float.Parse(itemDef.GetAttributeValue("affectedValue"), CultureInfo.InvariantCulture);
		}
	}

	public float FloorHeight { get; set; }

	protected float AffectedDuration
	{
		get { return float.Parse(itemDef.GetAttributeValue("affectedDuration")); }
	}

	/// <summary>
	/// Runs undo when the item's affectedDuration has passed.
	/// </summary>
	protected void Expire(System.Action undo)
	{
		StartCoroutine(Wait(AffectedDuration, undo));
	}

	/// <summary>
	/// The cool-downs of every button of that kind take affectedValue times as long until the item
	/// expires; false when there is no such button.
	/// </summary>
	protected bool ScaleCoolDowns(System.Type buttonType)
	{
		UIFilledButton[] buttons = System.Array.ConvertAll(FindObjectsOfType(buttonType), b => ((Component)b).GetComponent<UIFilledButton>());
		foreach (UIFilledButton button in buttons)
			button.FillDuration *= affectedValue;
		Expire(delegate { foreach (UIFilledButton button in buttons) button.FillDuration /= affectedValue; });
		return buttons.Length > 0;
	}

	private IEnumerator Wait(float seconds, System.Action done)
	{
		yield return new WaitForSeconds(seconds);
		done();
	}

	/// <summary>
	/// Applies the item's effect; false when it did not apply.
	/// </summary>
	public virtual bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		return false;
	}

	public void SentAutoCollect(Hero hero, bool autoCollect)
	{
		StartCoroutine(Wait(0.5f, OnClick));
	}

	/// <summary>
	/// Picked: tells the listeners once and goes.
	/// </summary>
	public virtual void OnClick()
	{
		if (itemPickEvent != null)
			itemPickEvent(this);
		itemPickEvent = null;
		Destroy(gameObject);
	}
}
