using System.Collections;

/// <summary>
/// Mana pickup: picking it adds its affectedValue to the mana meter.
/// </summary>
public class MP : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		FindObjectOfType<MPGenerator>().CurrentMPLevel += (int)affectedValue;
		return true;
	}

	public override void OnClick()
	{
		TriggerEffect(GameEventType.PlayerPressItem, null);
		base.OnClick();
	}
}
