using UnityEngine;

/// <summary>
/// Sits on the scene's "PopupRoot" object; PopupManager registers the prefabs listed here and
/// parents the popups it shows to this object.
/// </summary>
public class PopupRoot : MonoBehaviour
{
	public PopupController[] preloadPopupList = new PopupController[0];
}
