using UnityEngine;

/// <summary>
/// Base of every popup. PopupManager sets it up, gives it a ticket and shows it; the end of each
/// show or hide animation is reported back to PopupManager, which then calls FinishShow or
/// FinishHide. Presses count only once the popup is ready and still showing.
/// </summary>
public class PopupController : MonoBehaviour
{
	public const string KEY_OK_BTN_LABEL = "OKButtonLabel";
	
	public delegate void PopupHandler(PopupResponse response);
	
	protected PopupHandler responseHandler;
	protected bool isReady;
	protected bool isShowing;
	public int showTicket;
	
	public virtual PopupType GetPopupType()
	{
		return PopupType.Massage;
	}
	
	public virtual void SetupPopUp(PopupHandler pHandler, Definition pDef)
	{
		responseHandler = pHandler;
	}
	
	public virtual void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef)
	{
		SetupPopUp(pHandler, pDef);
	}
	
	public virtual void Show()
	{
		isShowing = true;
		isReady = false;
		OnShowAnimationEnd();
	}
	
	public virtual void Hide()
	{
		isReady = false;
		OnHideAnimationEnd();
	}
	
	public virtual void FinishShow()
	{
		isReady = true;
	}
	
	public virtual void FinishHide()
	{
		isShowing = false;
	}
	
	public virtual void ConfirmPressed()
	{
		Respond(PopupResponse.Confirm);
	}
	
	public virtual void CancelPressed()
	{
		Respond(PopupResponse.Cancel);
	}
	
	public virtual void ClosePressed()
	{
		Respond(PopupResponse.Close);
	}
	
	private void Respond(PopupResponse response)
	{
		if(isReady && isShowing)
		{
			if(responseHandler != null)
				responseHandler(response);
			
			Manager.PopupManager.HidePopup(showTicket);
		}
	}
	
	protected void OnShowAnimationEnd()
	{
		Manager.PopupManager.OnPopupShowFinished(this);
	}
	
	protected void OnHideAnimationEnd()
	{
		Manager.PopupManager.OnPopupHideFinished(this);
	}
}
