using System.Collections;

/// <summary>
/// Adds affectedValue extra rounds to the limited item drop roll.
/// </summary>
public class LuckyPotion : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		FindObjectOfType<DropItemsManager>().BonusRound += affectedValue;
		return true;
	}
}
