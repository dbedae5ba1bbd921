using UnityEngine;

/// <summary>
/// Unit summon button for the summonIndex-th unit of the loadout (-1: none); a locked one takes no
/// taps.
/// </summary>
public class SummonButton : MonoBehaviour
{
	public int summonIndex;
	public bool locked;

	public void LockButton()
	{
		locked = true;
	}
}
