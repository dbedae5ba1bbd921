using UnityEngine;

/// <summary>
/// Holds tab pages as children, the active child being the current tab.
/// </summary>
public class UITabHost : MonoBehaviour
{
	/// <summary>
	/// Re-activates the current tab so that its widgets read the profile again in OnEnable.
	/// </summary>
	public void RefreshCurrentTab()
	{
		foreach(Transform tab in transform)
		{
			if(tab.gameObject.activeSelf)
			{
				tab.gameObject.SetActive(false);
				tab.gameObject.SetActive(true);
			}
		}
	}
}
