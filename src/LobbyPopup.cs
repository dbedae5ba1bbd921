/*
 * Builds a lobby popup from a definition's attribute map: icon, title, message text and layout, an
 * optional countdown, and which of the OK, cancel and close buttons appear. Show and Hide play a
 * scale tween forward or reversed and name a callback for its end, or call that end handler
 * directly when no tween is set. FinishShow enables the screen plane and, when a countdown was
 * configured, starts a timer whose completion hides the popup. FinishHide reports Timesup only
 * after that countdown, then destroys the popup's game object.
 */
using System;
using UnityEngine;

public class LobbyPopup : PopupController
{
	private const float COUNT_DOWN_LIMIT = 60f;

	[SerializeField]
	private UISprite popupIcon;

	[SerializeField]
	private UISprite screenPlane;

	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel message;

	[SerializeField]
	private UISprite messageIcon;

	[SerializeField]
	private UILabel countDownMessage;

	[SerializeField]
	private UILabel iconMessage;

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

	private Definition def;

	private Configuration config;

	/// <summary>
	/// Seconds taken from CountDownSecond; it stays 0 when the attribute is absent, and FinishShow
	/// starts a countdown only when it is above 0.
	/// </summary>
	private float countDownLimit;

	private bool isCompleteCountDown;

	public TimesUpHandler timesupHandler;

	public delegate void TimesUpHandler();

	public override PopupType GetPopupType()
	{
		return PopupType.Lobby;
	}

	public override void SetupPopUp(PopupHandler pHandler, Definition pDef)
	{
		SetupPopUp(pHandler, null, pDef);
	}

	public override void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef)
	{
		responseHandler = pHandler;
		// Each attribute is applied only when the map holds a non-null value for its key;
		// otherwise the widget keeps its current setting unless an else branch resets it.
		if (pDef.AttributeMap["PopupIcon"] != null)
		{
			popupIcon.spriteName = pDef.GetAttributeValue("PopupIcon");
			// Resizes the sprite to the native size of the newly named sprite.
			popupIcon.MakePixelPerfect();
		}
		else
		{
			popupIcon.enabled = false;
		}
		if (pDef.AttributeMap["Title"] != null)
		{
			title.text = pDef.GetAttributeValue("Title");
		}
		else
		{
			title.text = " ";
		}
		if (pDef.AttributeMap["Message"] != null)
		{
			message.text = pDef.GetAttributeValue("Message");
		}
		if (pDef.AttributeMap["MessagePosition"] != null)
		{
			// For "30,-40" the message moves to (30, -40, -1); any other number of parts leaves it
			// in place, and non-numeric parts make float.Parse throw.
			string[] positionParts = pDef.GetAttributeValue("MessagePosition").Split(',');
			if (positionParts.Length == 2)
			{
				message.transform.localPosition = new Vector3(float.Parse(positionParts[0]), float.Parse(positionParts[1]), -1f);
			}
		}
		if (pDef.AttributeMap["MessageLineWidth"] != null)
		{
			message.lineWidth = int.Parse(pDef.GetAttributeValue("MessageLineWidth"));
		}
		if (pDef.AttributeMap["MessagePivot"] != null)
		{
			// Matching ignores case, so "center" selects Center; a name that is not a Pivot member
			// makes Enum.Parse throw.
			UIWidget.Pivot pivot = (UIWidget.Pivot)Enum.Parse(typeof(UIWidget.Pivot), pDef.GetAttributeValue("MessagePivot"), ignoreCase: true);
			message.pivot = pivot;
		}
		if (pDef.AttributeMap["CountDownSecond"] != null)
		{
			// Parsed as an integer, so "10" gives a 10-second countdown shown as "10"; fractional
			// text throws.
			countDownLimit = int.Parse(pDef.GetAttributeValue("CountDownSecond"));
			countDownMessage.text = countDownLimit.ToString();
		}
		else
		{
			countDownMessage.text = " ";
		}
		if (pDef.AttributeMap["MessageIcon"] != null)
		{
			messageIcon.spriteName = pDef.GetAttributeValue("MessageIcon");
			messageIcon.enabled = true;
		}
		else
		{
			messageIcon.enabled = false;
		}
		if (pDef.AttributeMap["IconMessage"] != null)
		{
			iconMessage.text = pDef.GetAttributeValue("IconMessage");
		}
		else
		{
			iconMessage.text = " ";
		}
		// Order matters: OK alone centres OK and shows the close button, a cancel label then
		// places cancel at -120 and OK at 120 and hides close, and the visibility flags below
		// override both.
		if (pDef.AttributeMap[PopupController.KEY_OK_BTN_LABEL] != null)
		{
			okButtonLabel.text = pDef.GetAttributeValue(PopupController.KEY_OK_BTN_LABEL);
			okButton.transform.localPosition = new Vector3(0f, 0f, 0f);
			closeButton.target.enabled = true;
			closeButton.gameObject.SetActive(value: true);
			cancelButton.target.enabled = false;
			cancelButton.gameObject.SetActive(value: true);
			cancelButtonLabel.text = " ";
		}
		if (pDef.AttributeMap["CancelButtonLabel"] != null)
		{
			cancelButton.transform.localPosition = new Vector3(-120f, 0f, 0f);
			okButton.transform.localPosition = new Vector3(120f, 0f, 0f);
			closeButton.target.enabled = false;
			closeButton.gameObject.SetActive(value: false);
			cancelButton.target.enabled = true;
			cancelButton.gameObject.SetActive(value: true);
			cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");
		}
		if (pDef.AttributeMap["CloseButtonVisible"] != null)
		{
			// The raw map value is cast to string; bool.Parse accepts true or false in any case
			// and throws on other text.
			bool closeButtonVisible = bool.Parse((string)pDef.AttributeMap["CloseButtonVisible"]);
			closeButton.target.enabled = closeButtonVisible;
			closeButton.gameObject.SetActive(closeButtonVisible);
		}
		if (pDef.AttributeMap["CancelButtonVisible"] != null)
		{
			bool cancelButtonVisible = bool.Parse((string)pDef.AttributeMap["CancelButtonVisible"]);
			cancelButton.target.enabled = cancelButtonVisible;
			cancelButton.gameObject.SetActive(cancelButtonVisible);
			if (!cancelButtonVisible)
			{
				cancelButtonLabel.text = " ";
			}
		}
		if (pDef.AttributeMap["OKButtonVisible"] != null)
		{
			bool okButtonVisible = bool.Parse((string)pDef.AttributeMap["OKButtonVisible"]);
			okButton.target.enabled = okButtonVisible;
			okButton.gameObject.SetActive(okButtonVisible);
			if (!okButtonVisible)
			{
				okButtonLabel.text = " ";
			}
		}
		// Marks setup as done; Show and Hide both clear it again.
		isReady = true;
	}

	public override void Show()
	{
		GetComponent<UIPanel>().enabled = true;
		// The plane is made active but kept disabled during the show tween; FinishShow enables it.
		screenPlane.enabled = false;
		screenPlane.gameObject.SetActive(value: true);
		isShowing = true;
		isReady = false;
		if (animationObject != null)
		{
			// The tween calls the named method on this object when it finishes; Reset restarts it
			// so a reused tween plays again.
			animationObject.eventReceiver = base.gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else
		{
			OnShowAnimationEnd();
		}
	}

	public override void Hide()
	{
		screenPlane.enabled = false;
		isReady = false;
		if (animationObject != null)
		{
			animationObject.eventReceiver = base.gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			// Plays the same scale tween backwards to close the popup.
			animationObject.reverseTween = true;
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else
		{
			OnHideAnimationEnd();
		}
	}

	public override void FinishShow()
	{
		screenPlane.enabled = true;
		base.FinishShow();
		if (countDownLimit > 0f)
		{
			// Runs linearly from 0 to the limit over that many seconds, so the value equals
			// elapsed seconds; e.g. with 10, after 3.4 s UpdateCountDown shows 7.
			iTween.ValueTo(base.gameObject, iTween.Hash("from", 0, "to", countDownLimit, "time", countDownLimit, "easetype", iTween.EaseType.linear, "onupdate", "UpdateCountDown", "oncomplete", "CompleteCountDown"));
		}
	}

	public override void FinishHide()
	{
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.SetActive(value: false);
		base.FinishHide();
		// The handler runs after base cleanup and before the object is destroyed.
		if (isCompleteCountDown && responseHandler != null)
		{
			responseHandler(PopupResponse.Timesup);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void UpdateCountDown(float value)
	{
		// Clamps at 0 so overshoot never shows a negative, and the "0" format rounds to whole
		// seconds.
		countDownMessage.text = Math.Max(0f, countDownLimit - value).ToString("0");
	}

	public void CompleteCountDown()
	{
		// FinishHide sends PopupResponse.Timesup only when this flag is set, so a popup hidden any
		// other way reports no time-out. It is set before Hide, which without an animation object
		// runs FinishHide at once.
		isCompleteCountDown = true;
		Hide();
	}
}
