/*
 * Builds one shop entry from a package definition and starts its purchase when the button is
 * released. SetupPackage must run first: it stores the key, subscribes onClickPurchase to the
 * button and caches the scale tween that the click handler replays. The definition's unitType
 * attribute chooses the icon and quantity layout, with a two-currency layout built by cloning the
 * icon and label. On click, an online device starts the purchase by key, and an offline one gets a
 * localized message box instead.
 */
using UnityEngine;
using System.Collections;

public class ShopPackage : MonoBehaviour {
	
	[SerializeField] private UISprite icon;
	[SerializeField] private UILabel qtyLabel;
	[SerializeField] private UILabel priceLabel;
	[SerializeField] private UIButtonEventDispatcher purchaseBtn;
	
	private string packageKey = string.Empty;
	private BuyUnit unitType = BuyUnit.Gems;
	
	private TweenScaleWithBounce tweenScale;
	
	public void SetupPackage(string key)
	{
		packageKey = key;
		
		Definition packageDef = Manager.PackageConfig.GetDefinitionByInternalKey(packageKey);

		purchaseBtn.ReleaseHandler += onClickPurchase;
		
		// Enum.Parse needs unitType to be an exact BuyUnit member name, or it throws before any
		// label is filled.
		unitType = (BuyUnit)System.Enum.Parse(typeof(BuyUnit), packageDef.GetAttributeValue("unitType"));

		if (unitType == BuyUnit.Cookies)
		{
			icon.spriteName = "cookie_big";
			qtyLabel.text = packageDef.GetAttributeValue("quantity");
		}
		else if (unitType == BuyUnit.Gems)
		{
			icon.spriteName = "icon_gems";
			qtyLabel.text = packageDef.GetAttributeValue("quantity");
		}
		else if (unitType == BuyUnit.Both) 
		{
			// The Both layout clones the icon and the quantity label under their own parents, so
			// one entry shows gems on the left and coins on the right, each with its own quantity
			// attribute.
			icon.spriteName = "icon_gems";
			icon.cachedTransform.localPosition = new Vector3(-106, 0, 0);
			
			// coin icon - sprite added dynamically
			UISprite goldIcon = UISprite.Instantiate(icon) as UISprite;
			goldIcon.cachedTransform.parent = icon.cachedTransform.parent;
			goldIcon.spriteName = "cookie_big";
			goldIcon.cachedTransform.localPosition = new Vector3(16, 0, 0);
			goldIcon.cachedTransform.localScale = icon.cachedTransform.localScale;
			
			// gem qty label
			qtyLabel.text = packageDef.GetAttributeValue("qtyGems");
			qtyLabel.cachedTransform.localPosition = new Vector3(-80, 27, 0);
			qtyLabel.pivot = UIWidget.Pivot.TopLeft;
			
			// gold qty label
			UILabel goldQtyLabel = UILabel.Instantiate(qtyLabel) as UILabel;
			goldQtyLabel.cachedTransform.parent = qtyLabel.cachedTransform.parent;
			goldQtyLabel.text = packageDef.GetAttributeValue("qtyCoins");
			goldQtyLabel.cachedTransform.localPosition = new Vector3(40, 27, 0);
			goldQtyLabel.cachedTransform.localScale = qtyLabel.cachedTransform.localScale;
		}
		else
		{
			// Any other unit type takes its sprite name from the definition's icon attribute.
			icon.spriteName = packageDef.GetAttributeValue("icon");
			qtyLabel.text = packageDef.GetAttributeValue("quantity");
		}
		
		priceLabel.text = packageDef.GetAttributeValue("price");
		
		// If this component is absent, the click handler fails at its final tween calls.
		tweenScale = GetComponent<TweenScaleWithBounce>();
	}
	
	public void onClickPurchase(GameObject sender) 
	{
		Debug.Log("onClickPurchase");
		
		// The purchase call is made only when a connection is reported.
		if (Manager.NetworkEventManager.IsConnectedToInternet())
		{
			Manager.MunerisWrapper.PurchasePackage(packageKey);
		}
		else
		{
			Localization loc = Localization.instance;
			
			Hashtable popupAttributes = new Hashtable();
			
			popupAttributes.Add("PopupIcon", "caution_title");
			popupAttributes.Add("Title", loc.Get("txt_ConnectionError"));
			popupAttributes.Add("Message", loc.Get("txt_NoInternetAccessError"));
			popupAttributes.Add("OKButtonLabel", loc.Get("txt_OK"));
			
			// The message box is described by a Definition whose id is the popup type's integer
			// value and whose attributes fill its icon, title, text and button.
			string id = ((int)PopupType.MessageBox).ToString();
			Definition customDef = new Definition(id);
			customDef.AttributeMap = popupAttributes;
			
			Manager.PopupManager.ShowPopup(null, customDef);
		}
		
		// The bounce plays whether or not the purchase went ahead.
		tweenScale.Reset();
		tweenScale.enabled = true;
	}
}
