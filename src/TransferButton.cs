/*
 * Opens the transfer popup on click and refreshes the current tab when that popup is confirmed or
 * closed.
 */
using UnityEngine;

public class TransferButton : MonoBehaviour {
	
	[SerializeField] private UITabHost tabHost;
	
	public virtual void OnClick()
	{
		Manager.PopupManager.ShowPopup(PopupType.Transfer, OnShopPopupClose, null, null);
	}
	
	public void OnShopPopupClose(PopupResponse response)
	{
		switch (response)
		{
		// Confirm and Close both refresh, and the tab host is optional.
		case PopupResponse.Confirm:
			if (tabHost != null)
			{
				tabHost.RefreshCurrentTab();
			}
			break;
		case PopupResponse.Cancel:
			// do nothing
			// the popup will take care of the closing
			break;
		case PopupResponse.Close:
			if (tabHost != null)
			{
				tabHost.RefreshCurrentTab();
			}
			break;
		}
	}
}
