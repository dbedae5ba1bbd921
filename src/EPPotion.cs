using System.Collections;

/// <summary>
/// Adds affectedValue to the PVP energy points.
/// </summary>
public class EPPotion : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		Manager.UserProfileManager.PvpPoint += affectedValue;
		return true;
	}
}
