/*
 * Shows a popup of seven daily gift cards, lays out its ok, cancel and close buttons from a
 * definition's attributes, and plays a bounce-scale tween on show and hide. Setup fills the labels
 * and buttons and then sets isReady. Show clears isReady and either starts the tween with
 * OnShowAnimationEnd as its finish callback or calls that handler at once, and Hide does the same
 * in reverse with OnHideAnimationEnd. FinishHide disables the panel and destroys the popup's game
 * object. The press handlers pass a press to the base class only while that button's object is
 * active in the hierarchy.
 */
using UnityEngine;


public class DailyRewardPopup : PopupController
{
	#region Inspector Properties
	
	[SerializeField]
	private UISprite screenPlane;
	[SerializeField]
	private UILabel title;
	[SerializeField]
	private UILabel message;
	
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
	
	
	
	#endregion
	
	#region Content Properties
	
	[SerializeField]
	private PopupType popupType = PopupType.DailyReward;
	protected int imageScale = 71;
	#endregion
	
	#region Variables
	
	#region Set Params
	protected Definition def;
	private Configuration config;
	
	[SerializeField]
	private Transform dayContent;

	[SerializeField]
	private DailyRewardContent dailyRewardContent;




	#endregion
	
	#endregion
	
	public override PopupType GetPopupType()
	{
		return popupType;
	}

	#region SetupPopup
	/// <summary>
	/// The button layout depends on which attributes the definition carries. An ok label alone
	/// centres the ok button at y -168 and shows close, while cancel's object is activated with its
	/// target off and a blank label. A cancel label then moves cancel to x -75 and ok to x 75 and
	/// hides close. A missing ok label hides the ok button, and a missing cancel label hides
	/// cancel, overriding the activation done in the ok branch.
	/// </summary>
	public override void SetupPopUp(PopupController.PopupHandler pHandler, Definition pDef)
	{
		responseHandler = pHandler;
		def = pDef;
		
		if (pDef.AttributeMap["Title"] != null)
		{
			title.text = pDef.GetAttributeValue("Title");
		}
		
		if(pDef.AttributeMap["Message"] != null)
		{
			message.text = pDef.GetAttributeValue("Message");
		}
		
		if(pDef.AttributeMap[KEY_OK_BTN_LABEL] != null)
		{
			okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
            okButton.transform.localPosition = new Vector3(0f, -168f, 0f);

            closeButton.target.enabled = true;
            closeButton.gameObject.SetActive(true);
			cancelButton.target.enabled	= false;
            cancelButton.gameObject.SetActive(true);
			cancelButtonLabel.text = " ";
		}
		else
		{
			okButton.gameObject.SetActive(false);
		}
		
		if(pDef.AttributeMap["CancelButtonLabel"] != null)
		{
			cancelButton.transform.localPosition = new Vector3(-75f, -168f, 0f);
			okButton.transform.localPosition = new Vector3(75f, -168f, 0f);
			closeButton.target.enabled = false;
            closeButton.gameObject.SetActive(false);
            cancelButton.target.enabled = true;
			cancelButton.gameObject.SetActive(true);
			cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");
		}
		else
		{
			cancelButton.gameObject.SetActive(false);
		}
		
		// CloseButtonVisible must be the text "true" or "false", since bool.Parse throws on
		// anything else, and it overrides whatever the two branches above set for close.
		if(closeButton != null && pDef.AttributeMap["CloseButtonVisible"] != null)
		{
			bool closeButtonVisible = bool.Parse((string)pDef.AttributeMap["CloseButtonVisible"]);
			closeButton.target.enabled = closeButtonVisible;
			closeButton.gameObject.SetActive(closeButtonVisible);
		}
			
		// Creates one card per day, 1 through 7, as children of dayContent. The x offset centres
		// the row on its middle card: Ceil(3.5) is 4, so day 1 sits at -360, day 4 at 0 and day 7
		// at 360, each 120 apart.
		for (int i = 1; i <= 7; i++)
		{
			DailyRewardContent drc = (DailyRewardContent)Instantiate (dailyRewardContent);
			Transform cardTransform = drc.gameObject.transform;
			cardTransform.parent = dayContent.transform;
			// Scale is reset after reparenting so each card keeps unit local scale under the
			// content transform.
			cardTransform.localScale= Vector3.one;		
			Vector3 cardPos = Vector3.zero;
			cardPos.x = (i - Mathf.Ceil(7f/2f)) * 120f;
			cardTransform.localPosition = cardPos;
				
			// Only the card whose day equals the manager's AwardGift is flagged as the one to
			// award.
			bool isAward = Manager.DailyRewardManager.AwardGift == i;
				
			// i를 DailyReward InternalKey로 일자별 정보를 가져온다.
			Definition drDef = Manager.GiftConfig.GetDefinitionByInternalKey(i.ToString());
				
			drc.SetupContent(drDef, isAward);
		}
		
		isReady = true;
	}

	/// <summary>
	/// Fills the title, message and button layout as the other overload does. Unlike it, this
	/// overload never hides the ok or cancel button when its label attribute is missing, ignores
	/// CloseButtonVisible and pConfig, leaves def unset and builds no day cards.
	/// </summary>
	public override void SetupPopUp(PopupController.PopupHandler pHandler, Configuration pConfig, Definition pDef)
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
		
		if (pDef.AttributeMap[KEY_OK_BTN_LABEL] != null)
		{
			okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
			okButton.transform.localPosition = new Vector3(0f, -168f, 0f);
			
			closeButton.target.enabled	= true;
            closeButton.gameObject.SetActive(true);
			cancelButton.target.enabled	= false;
            cancelButton.gameObject.SetActive(true);
			cancelButtonLabel.text = " ";
		}
		
		if (pDef.AttributeMap["CancelButtonLabel"] != null)
		{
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
	#endregion
	
	#region Show / Hide Popup
	/// <summary>
	/// The tween reports its end by calling a method on this game object by name, so the string
	/// must match the handler's name exactly.
	/// </summary>
	public override void Show()
	{
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = true;
        screenPlane.gameObject.SetActive(true);
		isShowing = true;
		isReady = false;
		
		if (animationObject)
		{
			animationObject.eventReceiver = gameObject;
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
	
	/// <summary>
	/// Plays the same tween reversed, and the screen plane is turned off at once rather than after
	/// the animation.
	/// </summary>
	public override void Hide()
	{
		screenPlane.enabled = false;
		isReady = false;
		
		if (animationObject)
		{
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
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
	}
	
	public override void FinishHide()
	{
		// Destroy comes last, after base.FinishHide has run on the still-live object.
		GetComponent<UIPanel>().enabled = false;
        screenPlane.gameObject.SetActive(false);
		
		base.FinishHide();
		
		Destroy(gameObject);
	}
	#endregion
	
	#region Interaction
	public override void ConfirmPressed()
	{
		// A press is ignored while the ok button's object is inactive, for example when the
		// definition gave no ok label, and a null button reference lets the press through.
		if (okButton != null && !okButton.gameObject.activeInHierarchy)
		{
			return;
		}
		
		base.ConfirmPressed();
	}
	
	public override void CancelPressed()
	{
		if (cancelButton != null && !cancelButton.gameObject.activeInHierarchy)
		{
			return;
		}
		
		base.CancelPressed();
	}
	
	public override void ClosePressed()
	{
		if (closeButton != null && !closeButton.gameObject.activeInHierarchy)
		{
			return;
		}
		
		base.ClosePressed();
	}
	#endregion
}
