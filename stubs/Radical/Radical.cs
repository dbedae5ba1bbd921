// Stand-in for UnitySerializer's Radical helpers (not the real library).
using UnityEngine;

public static class Radical
{
	public static void DeactivateChildren(this Component component)
	{
		Transform t = component.transform;
		for (int i = 0; i < t.childCount; i++) t.GetChild(i).gameObject.SetActive(false);
	}
}
