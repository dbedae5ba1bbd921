using UnityEngine;

/// <summary>
/// Hero skill button; a locked one takes no taps.
/// </summary>
public class SkillButton : MonoBehaviour
{
	public bool locked;

	public void LockButton()
	{
		locked = true;
	}
}
