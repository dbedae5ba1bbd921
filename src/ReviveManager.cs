/*
 * When StartReviveProcess is called with a character, offers the player a revive through a confirm
 * popup. The revive is paid with a potion from the inventory, or with gems to buy one, and the
 * game is paused while the popup is up. PurchaseResponse buys a potion and then hands off to
 * ReviveResponse, which spends the potion and calls AddInvincibleBuff to restore HP and add a
 * temporary armor buff. Each finished path tells the target through ProcessRevive whether it was
 * revived, and calls PauseInGame while paused, the same call used to pause. isReviving blocks
 * overlapping offers, and isSkipRevive skips the offer for good once the player declines.
 */
using UnityEngine;
using System.Collections;

public class ReviveManager : MonoBehaviour {

	private LevelManager levelManager;
	private UnitManager unitManager;
	private DropItemsManager dropItemManager;

	private UserProfile userProfile;

	protected string reviveTargetName;

	/// <summary>
	/// True from the moment an offer is made until the player's answer is handled; calls made
	/// meanwhile return at once.
	/// </summary>
	private bool isReviving;
	
	/// <summary>
	/// Once set by Cancel or Close, every later call fails the revive at once without a popup, for
	/// the rest of this component's life.
	/// </summary>
	private bool isSkipRevive;

	/// <summary>
	/// Used as the item-config key for the price, as the inventory key for stock, and as the
	/// purchase key.
	/// </summary>
	public string reviveItemKey = "CI17_RevivePotion";

	public Character targetUnit;
	// Use this for initialization
	void Start () {
	
		levelManager = GetComponent<LevelManager>();
		unitManager = GetComponent<UnitManager>();
		dropItemManager = GetComponent<DropItemsManager>();
		
		userProfile = Manager.UserProfileManager.GetSelectedProfile();

	}

	public void StartReviveProcess(object sender){

		Debug.Log("StartReviveProcess");
		// Revive offers are never made in PVP or FakePVP modes.
		if(isReviving || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP
		   || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP){
			return;
		}

		if(!(sender is Character) || sender == null){
			return;
		}
		
		targetUnit = (Character) sender;

		if(isSkipRevive){
			targetUnit.ProcessRevive(false);
			return;
		}

		isReviving = true;
		
		// Default gem price, used when the potion definition has no upgradePrice; otherwise the
		// attribute is parsed, so "8" gives 8.
		int priceToRevive = 5;
		
		Definition revivePotionDef = Manager.ItemConfig.GetDefinitionByInternalKey(reviveItemKey);
		if( revivePotionDef.AttributeMap["upgradePrice"] != null){
			priceToRevive = int.Parse(revivePotionDef.GetAttributeValue("upgradePrice"));
		}
		 

		int revivePotionQty = 0;
		if(userProfile.InGameItemQty.ContainsKey(reviveItemKey)){
			revivePotionQty = userProfile.InGameItemQty[reviveItemKey];
		}

		// Without a potion and without enough gems to buy one, no popup appears and the unit dies.
		if(revivePotionQty == 0 && userProfile.Gems < priceToRevive){
			targetUnit.ProcessRevive(false);
			isReviving = false;
			return;
		}
		
		reviveTargetName = targetUnit.SummonName;

		Hashtable attr = new Hashtable();
		
		Localization localization = Localization.instance;
		
		// The title names the hero when the dying unit is the summoned hero, and otherwise uses
		// the portal text.
		if(targetUnit == unitManager.SummonedHero){
			
			Definition heroDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(unitManager.SummonedHero.HeroKey);		
			
			attr.Add("Title",(string.Format(localization.Get("txt_ReviveHero"),localization.Get(heroDef.GetAttributeValue("name")))));
		}else{
			attr.Add("Title",localization.Get("txt_RevivePortal"));
		}

		
		attr.Add("revivePotionQty",revivePotionQty.ToString());
		
		if(revivePotionQty > 0){
			attr.Add("Message", (string.Format(localization.Get("txt_ReviveMsg"),revivePotionQty)));
		}else{
			attr.Add("Message", (string.Format(localization.Get("txt_ReviveNoItemMsg"),priceToRevive)));		//for revive potion not enough.
		}
		
		
		attr.Add("OKButtonLabel", localization.Get("txt_OK"));
		attr.Add("CancelButtonLabel", localization.Get("txt_Cancel"));
		
		// Coins are added only when above zero, while gems are included even at zero.
		int collectedCoin = dropItemManager.CollectedCoins;
		if(collectedCoin > 0){
			attr.Add("PickedCoinNum", collectedCoin.ToString());
		}
		
		int collectedGem = dropItemManager.CollectedGems;
		
		if(collectedGem >= 0){
			attr.Add("PickedGemNum", collectedGem.ToString ());
		}
		
		// The definition key is the ConfirmDialog type number as a string, which ShowPopup parses
		// back with int.Parse to pick the prefab.
		string key = ((int)PopupType.ConfirmDialog).ToString();
		Definition configDef  = new Definition(key);
		configDef.AttributeMap = attr;

		// With a potion in stock, OK goes straight to ReviveResponse; without one, it first goes
		// to PurchaseResponse to buy one.
		if(revivePotionQty > 0){
			Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(ReviveResponse), configDef);
		}else{
			Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(PurchaseResponse), configDef);
		}
		
		Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Warning);

		// Pauses only if not already paused, so the later resume calls undo this pause.
		if(!levelManager.isGamePaused()){
			levelManager.PauseInGame();
		}
	}

	/// <summary>
	/// A successful purchase reuses the potion path with Confirm, so the bought potion is spent at
	/// once. A failed purchase lets the unit die and resumes play without setting isSkipRevive, so
	/// the next death offers again.
	/// </summary>
	private void PurchaseResponse(PopupResponse response){
		Debug.Log("PurchaseResponse");
		switch (response) {
			case PopupResponse.Confirm:
				if(Manager.UpgradeManager.PurchaseItem(reviveItemKey)){
					ReviveResponse(PopupResponse.Confirm);
				}else{
					if(targetUnit != null){
						targetUnit.ProcessRevive(false);
					}
					isReviving = false;
					if(levelManager.isGamePaused()){
						levelManager.PauseInGame();
					}	
				}
				break;
			case PopupResponse.Cancel:
					isSkipRevive = true;
					if(targetUnit != null){	    
						targetUnit.ProcessRevive(false);
					}
					isReviving = false;
					if(levelManager.isGamePaused()){
						levelManager.PauseInGame();
					}
				break;
			case PopupResponse.Close:
					isSkipRevive = true;
					if(targetUnit != null){
						targetUnit.ProcessRevive(false);
					}
					isReviving = false;
					if(levelManager.isGamePaused()){
						levelManager.PauseInGame();
					}
				break;
		}
	}

	/// <summary>
	/// Confirm spends one potion, saves the new count and revives through AddInvincibleBuff. Cancel
	/// and Close decline, mark later revives as skipped, let the unit die and resume play.
	/// </summary>
	private void ReviveResponse(PopupResponse response){
		Debug.Log("ReviveResponse");
		switch (response) {
			case PopupResponse.Confirm:
				isReviving = false;
				if(targetUnit == null){
					if(levelManager.isGamePaused()){
						levelManager.PauseInGame();
					}	
					if(targetUnit != null){
						targetUnit.ProcessRevive(false);
					}
					return;
				}
				
				userProfile.InGameItemQty[reviveItemKey]--;
				userProfile.SaveInGameQty();
				
				AddInvincibleBuff();
				break;
			case PopupResponse.Cancel:
				isReviving = false;
				if(targetUnit == null){
					if(levelManager.isGamePaused()){
						levelManager.PauseInGame();
					}	
					if(targetUnit != null){
						targetUnit.ProcessRevive(false);
					}
					return;
				}
				
				isSkipRevive = true;
				
				if(targetUnit != null){
					targetUnit.ProcessRevive(false);
				}
			
				if(levelManager.isGamePaused()){
					levelManager.PauseInGame();
				}
				break;
			case PopupResponse.Close:
				isReviving = false;
				if(targetUnit == null){
					if(levelManager.isGamePaused()){
						levelManager.PauseInGame();
					}	
					if(targetUnit != null){
						targetUnit.ProcessRevive(false);
					}
					return;
				}
				
				isSkipRevive = true;
				if(targetUnit != null){
					targetUnit.ProcessRevive(false);
				}
				if(levelManager.isGamePaused()){
					levelManager.PauseInGame();
				}
				break;					
		}
	}

	/// <summary>
	/// Reads the buff duration from the CI06_SuperArmorPotion definition's affectedDuration, parsed
	/// as a float. The target is restored to full HP, whoever it is. The hero and the home portal
	/// each get an InvincibleBuff with armor 100000 and full HP, but only when they do not carry
	/// one already, so an existing buff is neither stacked nor refreshed. The target is then told
	/// it was revived, and play resumes.
	/// </summary>
	private void AddInvincibleBuff(){

		float duration =  float.Parse(Manager.ItemConfig.GetDefinitionByInternalKey("CI06_SuperArmorPotion").GetAttributeValue("affectedDuration"));
		
		BuffData buff = new BuffData();
		buff.id = "Armor";
		buff.value = 100000;
		buff.length = duration;
		targetUnit.Hp = targetUnit.MaxHp;
		
		Hero hero = unitManager.SummonedHero;
		if(hero != null){
			if(hero.GetComponent<InvincibleBuff>() == null){
				InvincibleBuff heroBuff =  hero.gameObject.AddComponent<InvincibleBuff>();
				heroBuff.AddBuff(buff);
				
				hero.Hp = hero.MaxHp;
			}
		}
		Character homePortal = unitManager.HomePortal;
		if(homePortal != null){
			if(homePortal.GetComponent<InvincibleBuff>() == null){
				InvincibleBuff portalBuff =  homePortal.gameObject.AddComponent<InvincibleBuff>();
				portalBuff.AddBuff(buff);
				
				homePortal.Hp = homePortal.MaxHp;
			}		
		}
		
		if(targetUnit != null){
			targetUnit.ProcessRevive(true);
		}
		if(levelManager.isGamePaused()){
			levelManager.PauseInGame();
		}	
	}
}
