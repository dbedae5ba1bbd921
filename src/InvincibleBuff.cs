using UnityEngine;

/// <summary>
/// While on a unit, the unit takes no damage; it removes itself when the buff's length has passed.
/// </summary>
public class InvincibleBuff : MonoBehaviour
{
	private float remaining;

	public void AddBuff(BuffData buff)
	{
		remaining = buff.length;
	}

	public void Update()
	{
		remaining -= Time.deltaTime;
		if (remaining <= 0)
			Destroy(this);
	}
}
