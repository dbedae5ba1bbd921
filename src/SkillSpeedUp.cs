using System.Collections;
using UnityEngine;

/// <summary>
/// The skill buttons' cool-downs take affectedValue times as long for affectedDuration.
/// </summary>
public class SkillSpeedUp : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		UIFilledButton[] buttons = System.Array.ConvertAll(FindObjectsOfType(typeof(SkillButton)), b => ((Component)b).GetComponent<UIFilledButton>());
		foreach (UIFilledButton button in buttons)
			button.FillDuration *= affectedValue;
		Expire(delegate { foreach (UIFilledButton button in buttons) button.FillDuration /= affectedValue; });
		return buttons.Length > 0;
	}
}
