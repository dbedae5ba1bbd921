/*
 * Shows a popup whose labels, buttons and optional banner image are set from a Definition's
 * attribute map. Either SetupPopUp overload fills the labels and shows or hides the buttons, then
 * marks the popup ready. If a banner URL is given, the image is downloaded in a coroutine. Show
 * and Hide play the same scale tween forwards or backwards, and the tween then calls
 * OnShowAnimationEnd or OnHideAnimationEnd by name. FinishHide destroys the popup, and OnDestroy
 * then frees the material and texture made for the banner.
 */
using UnityEngine;
using System.Collections;

public class BannerPopup : PopupController
{
	
	[SerializeField] private PopupType popupType = PopupType.Massage;
	
	[SerializeField] private UISprite screenPlane;
	
	[SerializeField] private UILabel title;
	[SerializeField] private UILabel message;
	
	[SerializeField] private UILabel okButtonLabel;
	[SerializeField] private UILabel cancelButtonLabel;

	[SerializeField] private UIImageButton okButton;
	[SerializeField] private UIImageButton cancelButton;
	[SerializeField] private UIImageButton closeButton;
	
	[SerializeField] private TweenScaleWithBounce animationObject;
	
	[SerializeField] private UITexture bannerImg;
	
	protected Definition def;
	private Configuration config;
	protected int imageScale = 71;
	
	
	/// <summary>
	/// Both are created only by LoadTexture and belong to this popup alone, so OnDestroy can
	/// destroy them without affecting other widgets.
	/// </summary>
	private Material mMat;
	private Texture2D mTex;	
	
	public override PopupType GetPopupType() 
	{
		return popupType;
	}
	
	public override void SetupPopUp(PopupController.PopupHandler pHandler, Definition pDef)
	{		
		responseHandler = pHandler;		
		def = pDef;
		
		title.text = " ";		
		message.text = " ";		
		// The coroutine runs on this component, so it stops if the popup is destroyed before the
		// download ends.
		if(pDef.AttributeMap[MunerisController.KEY_BANNER_IMG_URL] != null)	
		{														
			StartCoroutine ( LoadTexture( (string)pDef.AttributeMap[MunerisController.KEY_BANNER_IMG_URL] ) );
		}			
		
		if( pDef.AttributeMap["OKButtonVisible"] != null )
		{
			closeButton.target.enabled = true;			
			closeButton.gameObject.SetActive(true);
			
			cancelButton.target.enabled = false;
			cancelButton.gameObject.SetActive(true);
			cancelButtonLabel.text = " ";								
		}				
		
		if( closeButton != null && pDef.AttributeMap["CloseButtonVisible"] != null )
		{
			// bool.Parse accepts only "true" or "false" (any case), so any other value throws
			// here, before isReady is set.
			bool closeVisible = bool.Parse( (string)pDef.AttributeMap["CloseButtonVisible"] );
			closeButton.target.enabled = closeVisible;
			closeButton.gameObject.SetActive(closeVisible);			
		}
		
		isReady = true;		
	}
	
	/// <summary>
	/// The blocks run in order, and the cancel block can undo the OK block. With only an OK label,
	/// OK sits centred at (0, -168) and the close button is shown. With a cancel label as well, OK
	/// moves to x 75 and cancel to x -75, and the close button is hidden.
	/// </summary>
	public override void SetupPopUp(PopupController.PopupHandler pHandler, Configuration pConfig, Definition pDef)
	{
		responseHandler = pHandler;
		
		if( pDef.AttributeMap["Title"] != null )
		{
			title.text = pDef.GetAttributeValue("Title");			
		}
		
		if( pDef.AttributeMap["Message"] != null )
		{
			message.text = pDef.GetAttributeValue("Message");
		}
		
		if( pDef.AttributeMap[KEY_OK_BTN_LABEL] != null )
		{
			okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
			okButton.transform.localPosition = new Vector3(0, -168, 0);
			
			closeButton.target.enabled = true;			
			closeButton.gameObject.SetActive(true);
			
			cancelButton.target.enabled = false;
			cancelButton.gameObject.SetActive(true);
			cancelButtonLabel.text = " ";			
		}	
		
		if( pDef.AttributeMap["CancelButtonLabel"] != null )
		{
			cancelButton.transform.localPosition = new Vector3(-75, -168, 0);
			okButton.transform.localPosition = new Vector3(75, -168, 0);
			
			closeButton.target.enabled = false;			
			closeButton.gameObject.SetActive(false);
			
			cancelButton.target.enabled = true;
			cancelButton.gameObject.SetActive(true);
			cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");			
		}		
		
		isReady = true;
	}

	/// <summary>
	/// isReady stays false while the tween plays. With no tween set, the end handler runs at once.
	/// </summary>
	public override void Show()
	{
		this.gameObject.GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = true;
		screenPlane.gameObject.SetActive(true);
		isShowing = true;
		isReady = false;
		if(animationObject)
		{		
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			// Reset rewinds the tween, so enabling it plays from the start even after an earlier
			// Hide.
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
		// The screen plane goes off at once, not when the tween ends.
		screenPlane.enabled = false;
		isReady = false;
		if(animationObject)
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
	
	/// <summary>
	/// Destroy is deferred to the end of the frame, so base.FinishHide still runs on a live object.
	/// </summary>
	public override void FinishHide()
	{
		this.gameObject.GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.SetActive(false);
		base.FinishHide();
		Destroy(gameObject);		
	}
	
	// The banner's own material and texture go with the popup.
	void OnDestroy()
	{
		if (mMat != null) Destroy(mMat);
		if (mTex != null) Destroy(mTex);
	}
	
	/// <summary>
	/// A press counts only while its button is active in the hierarchy. This keeps hidden buttons
	/// from answering.
	/// </summary>
	public override void ConfirmPressed()
	{
		if(okButton != null && !okButton.gameObject.activeInHierarchy)
		{
			return;
		}
		
		base.ConfirmPressed();
	}
	
	public override void CancelPressed()
	{
		if(cancelButton != null && !cancelButton.gameObject.activeInHierarchy)
		{
	       	return;	
		}
		
       	base.CancelPressed();
	}
	
	public override void ClosePressed()
	{
		if(closeButton != null && !closeButton.gameObject.activeInHierarchy)
		{
	       	return;	
		}
		
       	base.ClosePressed();
	}
	
	/// <summary>
	/// When a material is already set, it is copied rather than edited, so other widgets sharing it
	/// keep their texture. MakePixelPerfect then sizes the widget to the downloaded image.
	/// </summary>
	private IEnumerator LoadTexture(string bannerUrl)
	{	
		WWW www = new WWW( bannerUrl );		
		yield return www;
		
		mTex = www.texture;
		if (mTex != null) 
		{	
			if(bannerImg.material == null)
			{
				mMat = new Material( Shader.Find("Unlit/Transparent Colored") );	
			}
			else
			{
				mMat = new Material( bannerImg.material );					
			}
			bannerImg.material = mMat;									
			mMat.mainTexture = mTex;			
			bannerImg.MakePixelPerfect();
		}
		
		www.Dispose();		
	}	
}
