/*
 * Fills a popup's sprites, labels and buttons from the attribute map of a Definition, then shows
 * and hides it with an optional scale tween. A SetupPopUp overload runs first: each one stores the
 * response handler and sets isReady, which Show and Hide then clear. Show and Hide pass completion
 * to OnShowAnimationEnd or OnHideAnimationEnd, either directly when no tween is assigned or by
 * name through the tween's finish callback. FinishHide disables the panel and destroys the object,
 * so each instance is shown once. The press handlers ignore buttons that are assigned but inactive
 * in the hierarchy.
 */
using UnityEngine;

public class MessagePopup : PopupController {

	[SerializeField]
	private UISprite screenPlane;

	[SerializeField]
	private UISprite icon; // popup icon

	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel message;
	
	[SerializeField]
	private UISprite image;

	[SerializeField]
	private UILabel imageText;
	
	[SerializeField]
	private UISprite banner;
	
	[SerializeField]
	private UILabel bannerText;
	
	[SerializeField]
	private UILabel okButtonLabel;
	[SerializeField]
	private UILabel cancelButtonLabel;
	
	[SerializeField]
	private UIImageButton okButton;

	[SerializeField]
	private UIImageButton cancelButton;

	[SerializeField]
	private UIImageButton closeButton;

	[SerializeField]
	private TweenScaleWithBounce animationObject;

	[SerializeField]
	private PopupType popupType = PopupType.Massage;

	protected Definition def;
	
	private Configuration config; 

	protected int imageScale = 71;

	public override PopupType GetPopupType()
	{
		return popupType;
	}

	public override void SetupPopUp (PopupHandler pHandler, Definition pDef)
	{
		responseHandler = pHandler;
		def = pDef;

		// Position attributes are "x,y" pairs: "10,-20" gives (10, -20, -1). A value that does not
		// split into exactly two parts is ignored. float.Parse throws on non-numeric parts and
		// reads them with the current culture's number format.
		if (pDef.AttributeMap["PopupPosition"] != null) {
			string[] exValues = (pDef.GetAttributeValue("PopupPosition")).Split(',');

			if (exValues.Length == 2)
			{
				animationObject.transform.localPosition = new Vector3(float.Parse(exValues[0]), float.Parse(exValues[1]), -1f);
			}
		}
		// icon
		if (icon != null) {
			if (pDef.AttributeMap["PopupIcon"] != null) {
				icon.spriteName = pDef.GetAttributeValue("PopupIcon");
				icon.MakePixelPerfect();
			}
			else {
				// With no PopupIcon attribute, the prefab's sprite is hidden rather than left
				// showing.
				icon.enabled = false;
			}

			if (pDef.AttributeMap["PopupIconPosition"] != null) {
				string[] exValues = (pDef.GetAttributeValue("PopupIconPosition")).Split(',');

				if (exValues.Length == 2)
				{
					icon.transform.localPosition = new Vector3(float.Parse(exValues[0]), float.Parse(exValues[1]), -1f);
				}
			}
		}

		if(title)
		{
			if(pDef.AttributeMap["Title"] != null)
			{
				title.text = pDef.GetAttributeValue("Title");
			}
			
			if(pDef.AttributeMap["TitlePosition"] != null)
			{
				string[] exValues = (pDef.GetAttributeValue("TitlePosition")).Split(',');

				if(exValues.Length == 2)
				{
					title.transform.localPosition = new Vector3(float.Parse(exValues[0]), float.Parse(exValues[1]), -3f);
				}
			}
			// bool.Parse accepts only "true" or "false", in any letter case, and throws otherwise.
			// The cast throws if the stored value is not a string. A false value deactivates the
			// title's parent object, not only the label.
			if(pDef.AttributeMap["TitleVisible"] != null && !bool.Parse((string)pDef.AttributeMap["TitleVisible"]) )
			{
				title.transform.parent.gameObject.SetActive(false);
			}
		}

		if(message)
		{
			if(pDef.AttributeMap["Message"] != null)
			{
				message.text = pDef.GetAttributeValue("Message");
			}

			if(pDef.AttributeMap["MessagePosition"] != null)
			{
				string[] exValues = (pDef.GetAttributeValue("MessagePosition")).Split(',');
				
				if(exValues.Length == 2)
				{
					message.transform.localPosition = new Vector3(float.Parse(exValues[0]), float.Parse(exValues[1]), -3f);
				}
			}

			if(pDef.AttributeMap["MessageScale"] != null)
			{
				string[] exValues = (pDef.GetAttributeValue("MessageScale")).Split(',');
				
				if(exValues.Length == 2)
				{
					// The scale uses the same pair format, for example "0.8,0.8" gives (0.8, 0.8,
					// 1).
					message.transform.localScale = new Vector3(float.Parse(exValues[0]), float.Parse(exValues[1]), 1f);
				}
			}

			if(pDef.AttributeMap["MessageLineWidth"] != null)
			{
				message.lineWidth = int.Parse(pDef.GetAttributeValue("MessageLineWidth"));
			}
			if (pDef.AttributeMap["MessagePivot"] != null)
			{
				// The pivot name is matched against the enum ignoring case, and an unknown name
				// throws.
				UIWidget.Pivot pivot = (UIWidget.Pivot)System.Enum.Parse(typeof(UIWidget.Pivot), pDef.GetAttributeValue("MessagePivot"), true);
				message.pivot = pivot;
			}
		}

		// image
		if (image != null) {
			if(pDef.AttributeMap["Image"] != null) {
				Debug.Log("Image :" + pDef.GetAttributeValue("Image"));
				image.spriteName = pDef.GetAttributeValue("Image");
				image.MakePixelPerfect();
				image.enabled = true;
			}
			
			if(pDef.AttributeMap["ImagePosition"] != null)
			{
				string[] exValues = (pDef.GetAttributeValue("ImagePosition")).Split(',');
				
				if(exValues.Length == 2)
				{
					image.transform.localPosition = new Vector3(float.Parse(exValues[0]), float.Parse(exValues[1]), -3f);
				}
			}

			if(pDef.AttributeMap["ImageText"] != null) {
				// imageText is used without its own null check, so it must be assigned whenever
				// image is assigned.
				imageText.text = pDef.GetAttributeValue("ImageText");
				imageText.enabled = true;
			}
			
			if(pDef.AttributeMap["ImageTextPosition"] != null)
			{
				string[] exValues = (pDef.GetAttributeValue("ImageTextPosition")).Split(',');
				
				if(exValues.Length == 2)
				{
					imageText.transform.localPosition = new Vector3(float.Parse(exValues[0]), float.Parse(exValues[1]), -3f);
				}
			}
		}

		// banner
		if (banner != null) {
			// The banner and its text appear only when BannerVisible parses to true. A missing or
			// false value hides both, even if Banner or BannerText is set.
			if(pDef.AttributeMap["BannerVisible"] != null && bool.Parse((string)pDef.AttributeMap["BannerVisible"]))
			{
				if(pDef.AttributeMap["Banner"] != null) {
					Debug.Log("Banner :" + pDef.GetAttributeValue("Banner"));

					banner.spriteName = pDef.GetAttributeValue("Banner");
					banner.MakePixelPerfect();
					banner.enabled = true;
				}
				
				if(pDef.AttributeMap["BannerText"] != null) {
					bannerText.text = pDef.GetAttributeValue("BannerText");
					bannerText.enabled = true;
				}
			}
			else	// Banner 안보이기
			{
				banner.enabled = false;
				bannerText.enabled = false;
			}
		}

		// ok button
		if (okButton != null) 
		{
			if (pDef.AttributeMap[KEY_OK_BTN_LABEL] != null) {
				okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
				// Giving the OK button a label centres it. The cancel object stays active with its
				// target disabled and a blank label, so CancelPressed's active check does not
				// block presses on it.
				okButton.transform.localPosition = Vector3.zero;

				if (cancelButton != null) {
					cancelButton.target.enabled = false;
					cancelButton.gameObject.SetActive(true);
					cancelButtonLabel.text = " ";
				}
			}

			if(pDef.AttributeMap["OKButtonVisible"] != null)
			{
				bool visible = bool.Parse((string)pDef.AttributeMap["OKButtonVisible"]);
				okButton.target.enabled = visible;
				okButton.gameObject.SetActive(visible);
				okButtonLabel.text = " ";
			}
			
			if(pDef.AttributeMap["OKButtonPosition"] != null)
			{
				string[] exValues = (pDef.GetAttributeValue("OKButtonPosition")).Split(',');
				
				if(exValues.Length == 2)
				{
					okButton.transform.localPosition = new Vector3(float.Parse(exValues[0]), float.Parse(exValues[1]), 0f);
				}
			}
		}

		if (cancelButton != null) {
			if(pDef.AttributeMap["CancelButtonLabel"] != null)
			{
				cancelButton.target.enabled = true;
				cancelButton.gameObject.SetActive(true);
				cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");
				// This block runs after the OK block, so these ±120 positions replace both the
				// centring and any OKButtonPosition value.
				if (okButton != null) okButton.transform.localPosition = new Vector3(120f, 0f, 0f);
				cancelButton.transform.localPosition = new Vector3(-120f, 0f, 0f);
			}

			if(pDef.AttributeMap["CancelButtonVisible"] != null)
			{
				bool visible = bool.Parse((string)pDef.AttributeMap["CancelButtonVisible"]);
				cancelButton.target.enabled = visible;
				cancelButton.gameObject.SetActive(visible);
				cancelButtonLabel.text = " ";
			}
		}

		if (closeButton != null) {
			if(pDef.AttributeMap["CloseButtonVisible"] != null)
			{
				bool visible = bool.Parse((string)pDef.AttributeMap["CloseButtonVisible"]);
				closeButton.target.enabled = visible;
				closeButton.gameObject.SetActive(visible);
			}
		}

		isReady = true;
	}

	/// <summary>
	/// This overload uses a fixed layout at y = -168. Nothing here is null-checked, so title,
	/// message and all three buttons and their labels must be assigned.
	/// </summary>
	public override void SetupPopUp (PopupHandler pHandler, Configuration pConfig, Definition pDef)
	{
		responseHandler = pHandler;
		if (pDef.AttributeMap["Title"] != null)
		{
			title.text = pDef.GetAttributeValue("Title");
		}
		
		if (pDef.AttributeMap["Message"] != null)
		{
			message.text = pDef.GetAttributeValue("Message");
		}
		
		// With only an OK label, OK is centred, the close button is shown, and cancel stays active
		// but with its target off.
		if (pDef.AttributeMap[KEY_OK_BTN_LABEL] != null) {
			okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
			okButton.transform.localPosition = new Vector3(0f, -168f, 0f);

			closeButton.target.enabled = true;
			closeButton.gameObject.SetActive(true);
			
			cancelButton.target.enabled = false;
			cancelButton.gameObject.SetActive(true);
			cancelButtonLabel.text = " ";

		}
		
		// This block runs second, so with both labels it wins. It places the buttons at ±75 and
		// hides the close button.
		if (pDef.AttributeMap["CancelButtonLabel"] != null) {
			cancelButton.transform.localPosition = new Vector3(-75f, -168f, 0f);
			okButton.transform.localPosition = new Vector3(75f, -168f, 0f);

			closeButton.target.enabled = false;
			closeButton.gameObject.SetActive(false);
			
			cancelButton.target.enabled = true;
			cancelButton.gameObject.SetActive(true);
			cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");

		}
		isReady = true;
	}
	
	public override void Show()
	{
		// Enabling the panel and the screen plane before the tween starts makes the popup visible
		// during the whole show animation.
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = true;
		screenPlane.gameObject.SetActive(true);

		isShowing = true;
		isReady = false;
				
		if (animationObject) {
			animationObject.eventReceiver = gameObject;
			// The tween calls this method by name on eventReceiver. Renaming OnShowAnimationEnd
			// silently breaks the callback.
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			// Reset rewinds the tween before it is re-enabled, so it plays from its start.
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else {
			// Without a tween, completion runs immediately in the same call.
			OnShowAnimationEnd();
		}
	}

	public override void Hide()
	{
		// The screen plane is disabled at the start of the hide animation. It is deactivated only
		// later, in FinishHide.
		screenPlane.enabled = false;
		isReady = false;
		
		if (animationObject) {
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			// The same tween is played in reverse, shrinking the popup back down.
			animationObject.reverseTween = true;
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else {
			OnHideAnimationEnd();
		}
	}

	public override void FinishShow()
	{
		// The screen plane is re-enabled here in case Hide disabled it before this call.
		screenPlane.enabled = true;
		base.FinishShow();
	}
	
	public override void FinishHide()
	{
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.SetActive(false);
		base.FinishHide();

		// The object is destroyed after the base class finishes its hide work. A fresh instance is
		// needed for the next popup.
		Destroy(gameObject);
	}
	
	public override void ConfirmPressed()
	{
		// The press is ignored when the OK button is assigned but inactive. An unassigned button
		// does not block the press.
		if (okButton != null && !okButton.gameObject.activeInHierarchy) {
			return;
		}
		
		base.ConfirmPressed();
	}

	public override void CancelPressed()
	{
		// This applies the same rule as ConfirmPressed to the cancel button.
		if (cancelButton != null && !cancelButton.gameObject.activeInHierarchy) {
			return;
		}
		
		base.CancelPressed();
	}

	public override void ClosePressed()
	{
		// This applies the same rule to the close button, which the second SetupPopUp overload
		// deactivates when a cancel label is given.
		if (closeButton != null && !closeButton.gameObject.activeInHierarchy) {
			return;
		}
		
		base.ClosePressed();
	}
}
