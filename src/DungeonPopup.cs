/*
 * Offers to unlock a dungeon for coins or gems and shows its icon, name, description and price,
 * with a message chosen by its lock state. Setup decides isLocked by comparing the unlock price
 * with the selected profile's balance in the chosen currency, and enables or disables the buy
 * button to match. ConfirmPressed is accepted only while the popup is ready and showing; it runs
 * UnlockDungeon, reports Confirm and hides the popup. Show and hide use a bounce tween with the
 * named end handlers, and FinishHide destroys the object.
 */
using System;

using UnityEngine;


public class DungeonPopup : PopupController
{
	#region Input Properties
	
	private const string KEY_BUY_UNIT = "buyUnit";
	private const string KEY_UNLOCK_PRICE = "unlockPrice";
	
	#endregion
	
	#region Inspector Properties
	
	[SerializeField]
	private TweenScaleWithBounce animationObject;
	
	[SerializeField]
	private UISprite screenPlane;
	
	[SerializeField]
	private UISprite dungeonIcon;
	
	[SerializeField]
	private UISprite unitIcon;
	
	[SerializeField]
	private UILabel nameLabel;
	
	[SerializeField]
	private UILabel descriptionLabel;
	
	[SerializeField]
	private UILabel priceLabel;
	
	[SerializeField]
	private UILabel messageLabel;
	
	[SerializeField]
	private UIEnhancedImageButton buyButton;
	
	[SerializeField]
	private UILabel buyButtonLabel;
	
	#endregion
	
	#region Variables
	
	protected UserProfileManager userProfileMgr;
	protected int dungeonID = 1;
	
	private Definition def;
	private Configuration config;
	
	private BuyUnit buyUnit = BuyUnit.Gems;
	private int unlockPrice;

	private bool isLocked = false;
	private bool comingSoon = false;
	#endregion
	
	public override PopupType GetPopupType()
	{
		return PopupType.Dungeon;
	}
	
	#region SetupPopup
	
	public override void SetupPopUp(PopupController.PopupHandler pHandler, Definition pDef)
	{
		userProfileMgr = Manager.UserProfileManager;

		def = pDef;
		responseHandler = pHandler;
		Localization localization = Localization.instance;
		
		// ComingSoon only changes the message of a free unlock, leaving it blank.
		if (def.AttributeMap["ComingSoon"] != null)
		{
			comingSoon = bool.Parse(def.GetAttributeValue("ComingSoon"));
		}
		
		// buyUnit must name a BuyUnit member exactly, since Enum.Parse throws on a missing or
		// unknown value.
		buyUnit = (BuyUnit)Enum.Parse(typeof(BuyUnit), def.GetAttributeValue(KEY_BUY_UNIT));
		unitIcon.spriteName = buyUnit == BuyUnit.Coins ? "cookie_big" : "icon_gems";
		nameLabel.text = Localization.instance.Get(def.GetAttributeValue("DisplayName"));

		// Only a dungeon not yet unlocked reads unlockPrice; for an unlocked one it stays 0, which
		// takes the free branch below. Locked means the price exceeds the balance: a price of 500
		// with 300 coins locks, while a price of 500 with 500 coins does not.
		if (!Manager.UserProfileManager.GetSelectedProfile().IsDungeonUnlocked(pDef.Id))
		{
			
			unlockPrice = int.Parse(def.GetAttributeValue(KEY_UNLOCK_PRICE));
			
			if ( buyUnit == BuyUnit.Coins )
			{
				isLocked = unlockPrice > Manager.UserProfileManager.GetSelectedProfile().Coins;
			}
			else if ( buyUnit == BuyUnit.Gems )
			{
				isLocked = unlockPrice > Manager.UserProfileManager.GetSelectedProfile().Gems;
			}
		}
		else
		{
			isLocked = false;
		}
		
		dungeonIcon.spriteName = def.GetAttributeValue("icon_on");
		dungeonID = def.Id;
		descriptionLabel.text = def.GetAttributeValue("Description");
		
		if(isLocked)
		{
			buyButton.enabled = false;
			// The not-enough message formats the localized currency name, from the key "txt_" plus
			// the BuyUnit name, into {0}.
			messageLabel.text = string.Format(localization.Get("txt_DungeonNotEnoughCoins"), localization.Get("txt_" + Enum.GetName(typeof(BuyUnit), buyUnit)));
		}
		else
		{
			
			buyButton.enabled = true;
			
			// A price of 0 shows an OK button with no price label and no currency icon.
			if (unlockPrice == 0)
			{
				if(comingSoon)
				{
					messageLabel.text = " ";
				}
				else
				{
					messageLabel.text = localization.Get("txt_DungeonUnlocked1");
				}
				buyButtonLabel.text = localization.Get("txt_OK");
				priceLabel.enabled = false;
				unitIcon.enabled = false;
			}
			else
			{
				priceLabel.text = unlockPrice.ToString();
				messageLabel.text = localization.Get("txt_DungeonUnlocked2");
			}
		}
		
		isReady = true;
	}

	#endregion
	
	#region Show / Hide
	
	public override void Show()
	{
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = false;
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
		GetComponent<UIPanel>().enabled = false;
        screenPlane.gameObject.SetActive(false);
		base.FinishHide();
		
		Destroy(gameObject);
	}
	
	#endregion
	
	#region Confirm/Cancel/Close
	
	public override void ConfirmPressed()
	{
		// Presses made while the show tween runs or after Hide has started are ignored, since both
		// clear isReady.
		if (isReady && isShowing)
		{
			this.UnlockDungeon();
			
			if (responseHandler != null)
			{
				responseHandler(PopupResponse.Confirm);
			}
			
			Manager.PopupManager.HidePopup(this.showTicket);
		}
	}

	
	#endregion

	#region UnlockDungeon
	
	public void UnlockDungeon()
	{
		// A locked dungeon is neither charged nor unlocked, and ConfirmPressed still reports
		// Confirm afterwards.
		if (isLocked)
		{
			return;
		}
		
		int purchaseResult = Manager.UpgradeManager.Purchase(buyUnit, unlockPrice);
		
		// A negative result from Purchase counts as failure. The same amount is then passed back
		// negated, and the method returns without unlocking.
		if(purchaseResult < 0)
		{
			Manager.UpgradeManager.Purchase(buyUnit, -unlockPrice);
			return;
		}

		// A set LevelProgress marks the dungeon bought; progress already made there is kept.
		UserProfile profile = userProfileMgr.GetSelectedProfile();
		profile.LevelProgress[dungeonID] = Math.Max(profile.LevelProgress[dungeonID], 1);
		profile.SaveUserProfile();
	}
	#endregion
}
