using System.Collections;

/// <summary>
/// Makes the player's hero invincible for the definition's affectedDuration; not applied while the
/// hero is missing or already invincible.
/// </summary>
public class SuperArmorPotion : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		Hero hero = FindObjectOfType<UnitManager>().SummonedHero;
		if (!hero || hero.GetComponent<InvincibleBuff>())
			return false;
		BuffData buff = new BuffData();
		buff.length = AffectedDuration;
		hero.gameObject.AddComponent<InvincibleBuff>().AddBuff(buff);
		return true;
	}
}
