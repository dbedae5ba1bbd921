using System.Collections;

/// <summary>
/// The player's hero moves affectedValue times as fast for affectedDuration.
/// </summary>
public class SpeedPotion : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		Hero hero = FindObjectOfType<UnitManager>().SummonedHero;
		if (!hero)
			return false;
		hero.moveSpeed *= affectedValue;
		Expire(delegate { if (hero) hero.moveSpeed /= affectedValue; });
		return true;
	}
}
