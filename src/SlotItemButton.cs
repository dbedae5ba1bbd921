using UnityEngine;

/// <summary>
/// Item slot button: a tap uses the slot's item through the ItemManager unless locked.
/// </summary>
public class SlotItemButton : MonoBehaviour
{
	public string itemKey;
	public bool locked;

	public void LockButton()
	{
		locked = true;
	}

	public void OnClick()
	{
		if (!locked)
			FindObjectOfType<ItemManager>().UseSlotItem(itemKey);
	}
}
