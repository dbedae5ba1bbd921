/*
 * Opens a popup on click, but only while the "Add" child is showing, which Start allows only for
 * gem purchases when a reward video is available; closing the popup refreshes the current tab.
 */
using UnityEngine;

public class BuyButton : MonoBehaviour
{
    [SerializeField]
    PopupType popupType;

    [SerializeField]
    BuyUnit buyUnit;

    [SerializeField]
    private UITabHost tabHost;

	GameObject plusSpriteObj;

    // Use this for initialization
    public void Start()
    {
		plusSpriteObj = transform.FindChild("Add").gameObject;
		plusSpriteObj.SetActive(false);

		if(buyUnit == BuyUnit.Gems && MunerisController.Instance.HasRewardVideo())
		{
			plusSpriteObj.SetActive(true);
		}
    }

	public virtual void OnClick()
	{
		if(plusSpriteObj.activeInHierarchy)
		{
			PopupController popup = Manager.PopupManager.ShowPopup(popupType,
			                                                       new PopupController.PopupHandler(OnShopPopupClose),
			                                                       null, null);

			// Only the shop popup is cast and told which unit to offer; other popup types open
			// unchanged.
			if(popupType == PopupType.Shop)
			{
				(popup as ShopPopup).SetupPackage(buyUnit);
			}

			Debug.Log("BuyButton - OnClick - " + popup);
		}
	}

    public void OnShopPopupClose(PopupResponse response)
    {
        // Confirm and Close refresh the tab if one is set; Cancel leaves it as it is.
        switch (response)
        {
            case PopupResponse.Confirm:
                if (tabHost != null)
                    tabHost.RefreshCurrentTab();
                break;
            case PopupResponse.Cancel:
                break;
            case PopupResponse.Close:
                if (tabHost != null)
                    tabHost.RefreshCurrentTab();
                break;
        }
    }
}
