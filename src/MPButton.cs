using UnityEngine;

/// <summary>
/// Mana meter button: lit when the meter reaches the generator's requirement, grey below it.
/// </summary>
public class MPButton : MonoBehaviour
{
	public MPGenerator mpGenerator;

	public void Update()
	{
		UpdateMPColor(mpGenerator.CurrentMPLevel);
	}

	public void UpdateMPColor(int mpLevel)
	{
		GetComponentInChildren<UISprite>().color = mpLevel >= mpGenerator.RequireMP ? Color.white : Color.grey;
	}
}
