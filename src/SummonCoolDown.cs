using System.Collections;

/// <summary>
/// The summon buttons' cool-downs take affectedValue times as long for affectedDuration.
/// </summary>
public class SummonCoolDown : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		return ScaleCoolDowns(typeof(SummonButton));
	}
}
