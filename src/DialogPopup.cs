/*
 * Runs a tutorial dialog that steps through the definitions of one tutorial section, showing a
 * tutor face, a localized message and a next button for each step. Setup reads the tutorial type
 * and section from the popup definition, fetches the step list from the tutorial configuration and
 * loads step 0. Each load may slide the dialog box with a position tween, and that tween's end
 * handler fills in the content. NextPressed advances tutorialIndex, reports Confirm for each
 * further step and Close after the last one, and then asks the popup manager to hide this popup.
 */
using System.Collections;

using UnityEngine;


public class DialogPopup : PopupController
{
	#region Inspector Properties
	
	[SerializeField]
	private UISprite screenPlane;
	
	[SerializeField]
	private UILabel message;
	
	
	[SerializeField]
	private UIImageButton nextButton;
	
	
	[SerializeField]
	private UILabel nextButtonLabel;
	
	[SerializeField]
	private UISprite tutorSprite;
	
	[SerializeField]
	private TweenPosition dialogBox;
	
	#endregion
		
	#region Variables
	
	
	
	private Definition def;
	
	private TutorialConfiguration config;
	
	private TutorialType tType;
	
	private ArrayList tutorialList;
	
	private int tutorialIndex;
	
	public string tutorialName;
	public int tutorialID;
	// Ingame Manager가 필요함.
	public TutorialManager manager;
	#endregion
	
	public override PopupType GetPopupType()
	{
		return PopupType.Tutorial;
	}
	
	
	#region SetupPopup
	
	
	
	/// <summary>
	/// Forwards with a null configuration, since the other overload takes the configuration from
	/// Manager anyway.
	/// </summary>
	public override void SetupPopUp(PopupController.PopupHandler pHandler, Definition pDef)
	{
		Debug.Log("##########from Dialog Popup###########");
		SetupPopUp(pHandler , null , pDef);
	}

	
	
	/// <summary>
	/// pConfig is not used here. The tutorial configuration comes from Manager.TutorialConfig and
	/// must be set before LoadPopUpDef reads from it.
	/// </summary>
	public override void SetupPopUp(PopupController.PopupHandler pHandler, Configuration pConfig, Definition pDef)
	{
		responseHandler = pHandler;
		config = Manager.TutorialConfig;
		LoadPopUpDef(pDef);
	}
	
	#endregion
	
	#region Show / Hide Popup
	
	/// <summary>
	/// No tween runs and OnShowAnimationEnd is not called here, so isReady stays false after Show
	/// and the screen plane stays disabled.
	/// </summary>
	public override void Show()
	{
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = false;
        screenPlane.gameObject.SetActive(true);
		isShowing = true;
		isReady = false;
	}
	
	public override void Hide()
	{
		screenPlane.enabled = false;
		isReady = false;
		OnHideAnimationEnd();
	}

	
	public override void FinishShow()
	{
		screenPlane.enabled = true;
		base.FinishShow();
	}
	
	public override void FinishHide()
	{
		GetComponent<UIPanel>().enabled = false;
        screenPlane.gameObject.SetActive(false);
		base.FinishHide();
		
		Destroy(gameObject);
	}
	
	#endregion
	
	#region Contents
	
	public void LoadPopUpDef(Definition pDef)
	{
		def = pDef;
		
		// tutorialType holds the enum's integer value as a string, and int.Parse throws if it is
		// missing or is not a number.
		tType = (TutorialType)int.Parse((string)def.AttributeMap["tutorialType"]);
		
		tutorialList = config.GetTutorialListBySection(tType, (string)def.AttributeMap["Section"]);
		
		tutorialIndex = 0;
		
		LoadNextDialog();
		isReady = true;
	}
	
	// 다음 대화 내용을 로드한다.
	private void LoadNextDialog()
	{
		// Only in-game tutorials with a step left at tutorialIndex are loaded; for any other type
		// nothing is reset or shown.
		if ( tType == TutorialType.InGame && tutorialList.Count > tutorialIndex )
		{
			// NextButton을 초기화 한다.
			nextButton.gameObject.SetActive(false);
			nextButton.target.enabled = false;
			nextButtonLabel.text = string.Empty;
			// 대화 내용을 초기화 한다.
			message.enabled = false;
			
			// config에서 가져온 대화 content definition 인스턴스를 tutorialDef에 담는다.
			Definition tutorialDef = (Definition)tutorialList[tutorialIndex];
			
			// Ingame Tutorial Manager가 Dialog 메시지 출력 시점에 입장하기 위해 필요한 tutorial Id와 key를 Dialog Instance 기준으로 갱신한다.
			tutorialID = tutorialDef.Id;
			tutorialName = tutorialDef.Key;

			
			if (tutorialDef.AttributeMap["dialogPosition"] != null)
			{
				dialogBox.from = dialogBox.transform.localPosition;
				
				// dialogPosition has the form "x,y". On the first step the box starts at x 1280
				// with the target y and slides in horizontally, while later steps start from where
				// the box is now. For example, "0,-100" on step 0 tweens from (1280,-100) to
				// (0,-100) in 0.1 seconds.
				string[] pos = tutorialDef.GetAttributeValue("dialogPosition").Split(',');
				
				if (pos.Length == 2)
				{
					
					if(tutorialIndex == 0)
					{
                        dialogBox.from = new Vector3(1280f, float.Parse(pos[1]), 0f);
					}
					else
					{
						dialogBox.from = dialogBox.transform.localPosition;
					}
					
					dialogBox.to = new Vector3(float.Parse(pos[0]), float.Parse(pos[1]), 0f);
				}
				else
				{
					// A value without exactly two parts keeps the box where it is, which the
					// equality check below treats as no move.
					dialogBox.from = dialogBox.transform.localPosition;
					dialogBox.to = dialogBox.from;
				}
				
				// When there is nothing to move, the content is filled in at once instead of
				// waiting for the tween callback.
				if (dialogBox.to == dialogBox.from)
				{
					dialogBoxMoveEnd();
				}
				else
				{
					dialogBox.duration = .1f;
					dialogBox.eventReceiver = gameObject;
					dialogBox.callWhenFinished = "dialogBoxMoveEnd";
					dialogBox.Reset();
					dialogBox.enabled = true;
				}
			}
			else
			{
				dialogBoxMoveEnd();
			}
		}
	}
	
	private void dialogBoxMoveEnd()
	{
		// Snaps the box to the target so it ends exactly at dialogBox.to, also when no tween ran.
		dialogBox.transform.localPosition = dialogBox.to;
		
		Definition tutorialDef = (Definition)tutorialList[tutorialIndex];
		
		if ( tutorialDef.AttributeMap["tutorFace"] != null )
		{
			tutorSprite.spriteName = tutorialDef.GetAttributeValue("tutorFace");
			tutorSprite.MakePixelPerfect();
		}
		
		if ( tutorialDef.AttributeMap["message"] != null )
		{
			// With messageTag set, the localized message is used as a format string whose {0}
			// receives the localized name of the selected hero. A hero not matched below leaves
			// the name key empty.
			if(tutorialDef.AttributeMap["messageTag"] != null)
			{
				string nameTag = string.Empty;
				string hero = Manager.UserProfileManager.GetSelectedHero();
				
				if(hero == "Hero1")//Aut
				{
					nameTag = "txt_Hero01Name";
				}
				if(hero == "Hero2")//Leen
				{
					nameTag = "txt_Hero02Name";
				}
				if(hero == "Hero3")//Sim
				{
					nameTag = "txt_Hero03Name";
				}
				
				message.text = string.Format(Localization.instance.Get(tutorialDef.GetAttributeValue("message")), Localization.instance.Get(nameTag));
			}
			else
			{
				message.text = Localization.instance.Get(tutorialDef.GetAttributeValue("message"));
			}
			
			message.enabled = true;
		}
		
		
		// A step without nextButtonLabel keeps the next button hidden, as LoadNextDialog left it.
		if (tutorialDef.AttributeMap["nextButtonLabel"] != null)
		{
			nextButtonLabel.text = tutorialDef.GetAttributeValue("nextButtonLabel");
			nextButton.gameObject.SetActive(true);
			nextButton.target.enabled = true;
		}
	}
	
	// 클릭 시 페이지별 행동 정의
	private void NextPressed()
	{
		// Confirm is sent before LoadNextDialog runs, so at that moment tutorialID and
		// tutorialName still name the finished step.
		tutorialIndex ++;
		
		if (tutorialList.Count > tutorialIndex)
		{
			if (responseHandler != null)
			{
				responseHandler(PopupResponse.Confirm);
			}
			
			LoadNextDialog();
		}
		else
		{
			if (responseHandler != null)
			{
				responseHandler(PopupResponse.Close);
			}
			
			Manager.PopupManager.HidePopup(base.showTicket);
		}
	}
	
	#endregion
}
