using System.Collections;

/// <summary>
/// The skill buttons' cool-downs take affectedValue times as long for affectedDuration.
/// </summary>
public class SkillSpeedUp : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		return ScaleCoolDowns(typeof(SkillButton));
	}
}
