using UnityEngine;

/// <summary>
/// A panel registered with PanelManager; showing and hiding it activates and deactivates its object.
/// </summary>
public class UIPanelGroup : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
