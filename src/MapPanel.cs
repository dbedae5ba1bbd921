/*
 * Drives the dungeon map screen, where the player picks a dungeon and then one of its stages
 * before moving to the upgrade menu. Awake caches the profile and config and calls Init, which
 * tints each map button by unlock state, places the arrow on the latest dungeon and starts one of
 * two delayed popup chains. Clicking a dungeon opens a popup of generated stage buttons, and
 * clicking a stage stores the chosen dungeon and stage on the profile. The rating popup and the
 * limited-time package offer are chained: each path through the rating logic ends by trying the
 * package offer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapPanel : MonoBehaviour
{
	private UserProfileManager userProfileMgr;
	private UserProfile userProfile;
	private DungeonConfiguration config;
	private Definition def;

	/// <summary>
	/// lastDungeon and currentDungeon are 1-based dungeon ids. lastStage is the furthest stage in
	/// lastDungeon, capped at 20 by Init.
	/// </summary>
	private int lastDungeon, lastStage, currentDungeon;
	protected int totalLevel;

	private bool comingSoon;

	[SerializeField]
	private GameObject backButton, continueButton, rewardButton;

	[SerializeField]
	private GameObject popup, stageButtonPrefab;

	[SerializeField]
	private Transform stageButtonParent;

	[SerializeField]
	private UILabel stageName;

	[SerializeField]
	private Transform stageArrow, newLabel;

	[SerializeField]
	private GameObject[] mapButtons;

	/// <summary>
	/// Maps each clickable stage button in the open popup to its zero-based stage index. It is
	/// cleared when the popup is hidden.
	/// </summary>
	private Dictionary<GameObject,int> stageButtons;

	[SerializeField]
	private PVPAlert pvpAlert;

	/// <summary>
	/// Stops a second dungeon click from building another set of stage buttons while the popup is
	/// open.
	/// </summary>
	private bool isShowingPopup;

	private int lastTouchLevel;
	private bool showLevels;

	[SerializeField]
	private UISprite pvpArrow;

	/// <summary>
	/// Key of the package last offered by ShowSpecialPackagePopup, read when the player confirms
	/// the purchase.
	/// </summary>
	string specialPackageKey = string.Empty;

	void Awake ()
	{
		config = Manager.DungeonConfig;
		userProfileMgr = Manager.UserProfileManager;
		userProfile = userProfileMgr.GetSelectedProfile();
		stageButtons = new Dictionary<GameObject,int>();
		Init ();
	}

	private void Start ()
	{
		RefreshRewardButton();
	}
	
	private void Update ()
	{
		// Messages are polled only while no popup is on screen.
		if (!Manager.PopupManager.IsShowing)
		{
			Manager.MunerisWrapper.CheckMessages();
		}

		// Escape closes the topmost managed popup first, then the stage popup, and only then
		// navigates back, matching the back button.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			PopupManager popMan =Manager.PopupManager;
			if (popMan.IsShowing)
			{
				popMan.HideLastPopup();
			}
			else if(popup.activeInHierarchy)
			{
				stageName.enabled = false;
				HideMapPopup();
			
			}
			else
			{
				Manager.SceneManager.OnClickBack();
			}
		}
		
	}

	private void Init ()
	{
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;

		currentDungeon = userProfile.CurrentStage;
		lastDungeon = userProfile.GetLastDungeon ();
		lastStage = userProfile.GetLastStage (lastDungeon);

		// The "new" marker grid in ShowMapPopup places at most 20 stages.
		if(lastStage > 20)
		{
			lastStage = 20;
		}

		Debug.Log ("CurrentStage " + userProfile.CurrentDungeon +"-"+userProfile.CurrentStage);
		Debug.Log ("lastDungeon " + lastDungeon +"-"+lastStage);
		
		// Only the upper bound is checked, so a dungeon beyond the placed buttons leaves the arrow
		// where it is.
		if (lastDungeon - 1 < mapButtons.Length)
		{
			stageArrow.localPosition = mapButtons [lastDungeon - 1].transform.localPosition;
		}

		int totalDungeons = Manager.DungeonConfig.GetTotalDungeons();

		for (int i = 0; i < mapButtons.Length && i < totalDungeons; i++)
		{
			GameObject mapButton = mapButtons [i];
			if (mapButton != null)
			{
				// An unlocked dungeon shows white. A locked one shows grey when the dungeon before
				// it is unlocked, marking it as next, and black otherwise. For example, with
				// dungeons 1 and 2 unlocked, button index 2 (dungeon 3) checks
				// IsDungeonUnlocked(2) and turns grey.
				if (userProfile.IsDungeonUnlocked(i+1))
				{
					UIImageButton button = mapButton.GetComponent<UIImageButton>();
					button.target.color = Color.white;
					mapButton.SetActive(true);
				}
				else
				{
					UIImageButton button = mapButton.GetComponent<UIImageButton>();
					if(userProfile.IsDungeonUnlocked(i))
					{
						button.target.color = Color.grey;
					}
					else
					{
						button.target.color = Color.black;
					}
					mapButton.SetActive(true);
				}
			}
		}

		Debug.Log("lastDungeon:" + lastDungeon +" UnlockNotif:" +userProfile.UnlockNotificationDungeon);
		
		// A newer dungeon than the last one announced gets the unlock message. Otherwise the
		// rating/package chain runs. Both coroutines are started by name so the matching
		// StopCoroutine call can end an earlier run first.
		if(lastDungeon > userProfile.UnlockNotificationDungeon)
		{
			StopCoroutine("ShowNewDungeonMessage");
			StartCoroutine("ShowNewDungeonMessage");
		}
		else
		{
			StopCoroutine("DisplayRatingPopup");
			StartCoroutine("DisplayRatingPopup");
		}
	}

	/// <summary>
	/// Unity calls this on both pause and resume, so the reward button is rechecked when the app
	/// returns.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		RefreshRewardButton();
	}

	/// <summary>
	/// The button and both of its tweens follow the same flag, so a hidden button never keeps
	/// animating.
	/// </summary>
	private void RefreshRewardButton()
	{
		bool hasReward = Manager.DailyRewardManager.HasDailyReward();
		rewardButton.SetActive(hasReward);
		TweenScale tw = rewardButton.GetComponent<TweenScale>();
		if(tw != null)
			tw.enabled = hasReward;

		TweenAlpha ta = rewardButton.GetComponentInChildren<TweenAlpha>();
		if(ta != null)
			ta.enabled = hasReward;
	}
	
	
	void OnEnable ()
	{
		UIButtonEventDispatcher back = backButton.GetComponent<UIButtonEventDispatcher> ();
		if (back != null) {
			back.ClickHandler += this.HandleBackButtonClick;
		}

		UIButtonEventDispatcher contin = continueButton.GetComponent<UIButtonEventDispatcher> ();
		if (contin != null) {
			contin.ClickHandler += this.HandleContinueButtonClick;
		}
		
		UIButtonEventDispatcher rewards = rewardButton.GetComponent<UIButtonEventDispatcher> ();
		if (rewards != null)
		{
			rewards.ClickHandler += this.HandleRewardButtonClick;
		}

		foreach (GameObject mapButton in mapButtons)
		{
			if (mapButton != null)
			{
				UIButtonEventDispatcher button = mapButton.GetComponent<UIButtonEventDispatcher>();
				if(button != null)
				{
					button.ClickHandler += HandleMapButtonClick;
				}
			}
		}
	}

	/// <summary>
	/// Null checks are here because the referenced objects may already be destroyed when this runs
	/// during teardown.
	/// </summary>
	void OnDisable ()
	{
		if(backButton != null)
		{
			UIButtonEventDispatcher back = backButton.GetComponent<UIButtonEventDispatcher> ();
			if (back != null) {
				back.ClickHandler -= this.HandleBackButtonClick;
			}
		}

		if(continueButton != null)
		{
			UIButtonEventDispatcher contin = continueButton.GetComponent<UIButtonEventDispatcher> ();
			if (contin != null) {
				contin.ClickHandler -= this.HandleContinueButtonClick;
			}
		}

		if(rewardButton != null)
		{
			UIButtonEventDispatcher rewards = rewardButton.GetComponent<UIButtonEventDispatcher> ();
			if (rewards != null) {
				rewards.ClickHandler -= this.HandleRewardButtonClick;
			}
		}

		foreach (GameObject mapButton in mapButtons)
		{
			if(mapButton != null)
			{
				UIButtonEventDispatcher button = mapButton.GetComponent<UIButtonEventDispatcher>();
				if(button != null)
				{
					button.ClickHandler -= HandleMapButtonClick;
				}
			}
		}
	}

	void HandleBackButtonClick (GameObject sender)
	{
		if (popup.activeInHierarchy)
		{
			stageName.enabled = false;
			HideMapPopup ();
			return;
		}


		Manager.SceneManager.OnClickBack ();

	}

	void HandleContinueButtonClick (GameObject sender)
	{
		userProfile.GameMode = GamePlayMode.PVE;
		Manager.SceneManager.LoadSceneWithLoadingScreen (Scene.UpgradeMenu);
	}

	void HandleRewardButtonClick (GameObject sender)
	{
		Manager.DailyRewardManager.ShowDailyRewardPopup();
		// Hidden at once so it cannot be pressed twice. RefreshRewardButton shows it again if a
		// reward is still pending.
		rewardButton.SetActive(false);
	}

	void HandleMapButtonClick (GameObject sender)
	{
		// The dungeon id is the button's array index plus one.
		for (int i = 0; i < mapButtons.Length; i++)
		{
			if (sender == mapButtons[i])
			{
				ShowMapPopup (i+1);
				return;
			}
		}
	}
	
	#region Stage Popup methods

	void ShowMapPopup (int mapId)
	{
		// A dungeon whose first stage is locked is treated as closed and opens nothing.
		if (!userProfile.IsStageUnlocked(mapId, 1)||isShowingPopup) return;
		popup.SetActive (true);
		isShowingPopup = true;
		currentDungeon = mapId;

		int total = Manager.DungeonConfig.GetTotalStages(mapId);
		Definition mapConfig = Manager.DungeonConfig.getDungeonSetting (mapId);
		if(mapConfig.AttributeMap["nameKey"] != null) {
			stageName.enabled = true;
			stageName.text = Localization.instance.Get(mapConfig.GetAttributeValue("nameKey"));
		}
		for (int i = 0; i < total; i++) {
			GameObject button = GameObject.Instantiate(stageButtonPrefab) as GameObject;
			button.SetActive(true);
			// Three-digit names, such as "007", keep alphabetical order the same as stage order.
			button.name = i.ToString("000");
			Transform t = button.transform;
			t.parent = stageButtonParent;
			t.localScale = Vector3.one;

			UILabel lbl = button.GetComponentInChildren<UILabel>();
			lbl.text = "" + (i+1);
			
			// Only unlocked stages get a click handler and a dictionary entry. Locked ones are
			// disabled and greyed.
			if (userProfile.IsStageUnlocked(mapId, i+1))
			{
				UIButtonEventDispatcher dispatcher = button.GetComponent<UIButtonEventDispatcher>();
				if (dispatcher != null) {
					dispatcher.ClickHandler += this.HandleStageButtonClick;
				}
				stageButtons.Add(button,i);
			}
			else
			{
				button.GetComponent<UIButton>().isEnabled = false;
				lbl.color = Color.gray;
			}
		}

		UITable grid = stageButtonParent.GetComponent<UITable>();
		if (grid != null) {
			grid.Reposition();
		}
		
		// The marker goes over lastStage on a grid of five columns spaced 110 units apart. For
		// lastStage 7, column (6 % 5) = 1 gives x + 140, and row 6 / 5 = 1 gives y - 130.
		if (mapId == lastDungeon && userProfile.LevelProgress[lastDungeon] < 21)
		{
			newLabel.gameObject.SetActive(true);
			newLabel.localPosition =
				new Vector3 (stageButtonParent.localPosition.x + ((lastStage-1) % 5) * 110 + 30,
				             stageButtonParent.localPosition.y - ((lastStage-1) / 5) * 110 - 20,
				             -400.0F);
		}
		else
		{
			newLabel.gameObject.SetActive(false);
		}
	}

	void HandleStageButtonClick (GameObject sender)
	{
		userProfile.CurrentDungeon = currentDungeon;
		// The stored index is zero-based, so 1 is added to get the stage number.
		userProfile.CurrentStage = stageButtons[sender]+1;
		userProfile.GameMode = GamePlayMode.PVE;
		Manager.SceneManager.LoadSceneWithLoadingScreen (Scene.UpgradeMenu);
	}

	void HideMapPopup ()
	{
		newLabel.gameObject.SetActive(false);
		// Clearing the map first stops clicks on buttons awaiting destruction from resolving to
		// stale stages. Destroy takes effect at the end of the frame.
		stageButtons.Clear();
		foreach (Transform t in stageButtonParent)
		{
			Destroy(t.gameObject);
		}
		isShowingPopup = false;
		popup.SetActive (false);
	}
	
	#endregion

	IEnumerator ShowNewDungeonMessage()
	{
		yield return new WaitForSeconds(0.3f);
		Debug.Log("ShowNewDungeonMessage");
		Localization loc = Localization.instance;
		Definition dunDef = config.getDungeonSetting(lastDungeon);
		Hashtable attMap = new Hashtable();

		// The popup is shown only when some dungeon was announced before. Either way, the
		// announced dungeon is then saved.
		if(userProfile.UnlockNotificationDungeon != 0)
		{
			attMap.Add ("Image", dunDef.GetAttributeValue("image"));

			attMap.Add ("ImageText", "[00FFFF]" + loc.Get(dunDef.GetAttributeValue ("nameKey")));
			attMap.Add ("Message", loc.Get(dunDef.GetAttributeValue("descKey")));

			pvpAlert.showArrow = false;

			attMap.Add ("OKButtonLabel", loc.Get ("txt_OK"));
			attMap.Add ("Title", loc.Get("txt_Unlock"));
			attMap.Add ("OKButtonPosition", "318,5");

			Definition msgDef = new Definition(((int)PopupType.DungeonUnlock).ToString());
			msgDef.AttributeMap = attMap;

			Manager.PopupManager.ShowPopup(ConfirmUnlockDungeon, msgDef);
			Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Unlock);
		}

		// While comingSoon is set, the announcement is not recorded, so it is offered again next
		// time.
		if(!this.comingSoon)
		{
			userProfile.UnlockNotificationDungeon = lastDungeon;
			userProfile.SaveUserProfile();
		}
	}

	public void ConfirmUnlockDungeon(PopupResponse response)
	{
	}


	void OnGUI2()
	{
		string msg;

		if (!showLevels) msg = "Shows Levels";
		else msg = "Hide Levels";

		if (GUI.Button(new Rect(Screen.width/2 + 10, 10, 150, 30), msg))
		{
			showLevels = !showLevels;
		}

		if (!showLevels) return;

		Vector2 size = new Vector2 (Screen.width / 2 - 225, 50);

		GUI.Label(new Rect(110, 10, 200, 20), "Dungeon :" + (currentDungeon + 1));

		if (userProfileMgr != null)
		{
			if (userProfileMgr.GetSelectedHero() != null)
			{
				GUI.Label(new Rect(Screen.width - 150, 10, 200, 20), "Selected Hero:" + userProfileMgr.GetSelectedHero());
			}
		}

		if (lastTouchLevel != -1)
		{
			GUI.Label(new Rect(Screen.width/2 - 150, 10, 150, 40), "Confirm to level " + lastTouchLevel + "?\n" + "tap again to confirm");
		}
		totalLevel = Manager.LevelConfig.DefParser.GetTotalChildren();
		int total = Manager.DungeonConfig.GetTotalDungeons ();
		for (int i = 0; i < total; i++) {
			Definition child = Manager.DungeonConfig.getDungeonSetting (i + 1);
			Definition levels = (Definition)child.ChildObjectMap["levelConfig"];
			if (levels != null) {
				int count = 0;

				for (int j = 1; j < levels.AttributeMap.Keys.Count+1; j++) {
					int level = int.Parse ((string)levels.AttributeMap[j.ToString()]);

					if (GUI.Button (new Rect (size.x + 45 * (count % 10),
						                        size.y + 45 * (count / 10 + i * 2), 40, 40), "Lv " + level)) {

						userProfile.CurrentDungeon = i+1;
						userProfile.CurrentStage = j;
						lastTouchLevel = level;

						userProfileMgr.GetSelectedProfile().SaveUserProfile();
					}
					count++;
				}
			}
		}
	}

	IEnumerator DisplayRatingPopup()
	{
		yield return new WaitForSeconds(0.3f);
		
		UserProfileManager userProfileManager = Manager.UserProfileManager;
		
		// A percentage of zero means the player has rated or declined enough, so the flow goes
		// straight to the package offer.
		if(userProfileManager.RatingPopupPercentage == 0f)
		{
			ShowSpecialPackagePopup();
			yield break;
		}
		
		UserProfile userProfile = userProfileManager.GetSelectedProfile();
		int level = Manager.DungeonConfig.GetStageLevel(userProfile.CurrentDungeon, userProfile.CurrentStage);
		
		Localization loc = Localization.instance;
		
		Debug.Log("DisplayRatingPopup - " + userProfileManager.RatingPopupPercentage);
		Debug.Log("DisplayRatingPopup - " + level);
		
		// Only levels 5, 10 and 15 can ask for a rating, and then only with a chance equal to
		// RatingPopupPercentage. All other cases fall through to the package offer.
		switch(level)
		{
		case 5:
		case 10:
		case 15:
			
			float random = UnityEngine.Random.Range(0f, 1f);
			
			if(random < userProfileManager.RatingPopupPercentage)
			{
				Debug.Log("DisplayRatingPopup - Popup");
				
				Hashtable attMap = new Hashtable();
				attMap.Add ("Title", " ");
				attMap.Add ("Message", loc.Get("txt_askRatingMsg"));
				attMap.Add ("OKButtonLabel", loc.Get ("txt_OK"));
				attMap.Add ("CancelButtonLabel", loc.Get ("txt_askMeLater"));
				attMap.Add ("CloseButtonVisible", "false");
				attMap.Add ("PopupIcon", "icon_caution");

				Definition msgDef = new Definition(((int)PopupType.ConfirmDialog).ToString());
				msgDef.AttributeMap = attMap;
				
				// PressRatingPopup continues the chain to the package offer once this popup is
				// answered.
				Manager.PopupManager.ShowPopup(PressRatingPopup, msgDef);
			}
			else
			{
				ShowSpecialPackagePopup();
			}
			
			break;
		default:
			ShowSpecialPackagePopup();
			break;
		}
	}
	
	public void PressRatingPopup(PopupResponse response)
	{
		UserProfileManager userProfileManager = Manager.UserProfileManager;
		switch(response)
		{
		case PopupResponse.Confirm:
			// Confirming sets the chance to zero, so the player is never asked again.
			userProfileManager.RatingPopupPercentage = 0f;

			if(Manager.CurrentStore == Enum.GetName(typeof(Manager.Store), Manager.Store.Google)){
				Application.OpenURL("market://details?id=com.example.google.towerDefense2");
			}
			else{
				Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.example.amazon.towerDefense2");
			}

			break;
		case PopupResponse.Cancel:
		case PopupResponse.Close:
			// Each decline halves the chance, and anything under 0.25 becomes zero. For example,
			// 0.8 becomes 0.4, then 0.2, which is set to 0.
			userProfileManager.RatingPopupPercentage *= 0.5f;
			
			if(userProfileManager.RatingPopupPercentage < 0.25f)
			{
				userProfileManager.RatingPopupPercentage = 0f;
			}
			break;
		default:
			break;
		}
		
		ShowSpecialPackagePopup();
	}
	
	public void ShowSpecialPackagePopup()
	{
		if(!Manager.MunerisWrapper.IsSpecialSale)
		{
			return;
		}
		
		Debug.Log("ShowSpecialPackagePopup");
		
		// The offer appears only during a sale and only when at least one limited-time package
		// exists.
		ArrayList specialPackageList = Manager.PackageConfig.GetPackageListByType(PackageConfiguration.PackageType.LimitedTime);
		
		if(specialPackageList.Count < 1)
		{
			return;
		}
		
		Definition packageDef = null;
		
		TimeSpan installedTimeSpan = Manager.InstalledTimeSpan;
		
		double installTimeInHours = installedTimeSpan.TotalHours;
		
		// The first package whose retentionPeriod (in hours) is greater than the time since
		// install is chosen. If none is, the loop leaves the last package in the list. For
		// example, with periods 24 and 48: at 30 hours the second is chosen, and at 60 hours the
		// second is also used as the last one.
		foreach(object obj in specialPackageList)
		{
			packageDef = (Definition)obj;
			
			int retentionPeriod = int.Parse(packageDef.GetAttributeValue("retentionPeriod"));
			
			if(retentionPeriod > installTimeInHours)
			{
				break;
			}
		}
		
		if(packageDef == null)
		{
			return;
		}

		int coins = int.Parse(packageDef.GetAttributeValue("qtyCoins"));
		int gems = int.Parse(packageDef.GetAttributeValue("qtyGems"));
		string price = packageDef.GetAttributeValue("price");
		specialPackageKey = packageDef.Key;
		
		Localization loc = Localization.instance;
		
		Hashtable attMap = new Hashtable();
		attMap.Add ("Title", " ");
		attMap.Add ("Message", loc.Get("txt_specialDeal24h"));
		attMap.Add ("ImageText", string.Format(loc.Get("txt_specialDealDesc"), coins, gems, price));
		attMap.Add ("OKButtonLabel", loc.Get ("txt_Buy"));
		attMap.Add ("OKButtonPosition", "0,150");
		attMap.Add ("CancelButtonVisible", "false");
		attMap.Add ("CloseButtonVisible", "true");
		
		Definition msgDef = new Definition(((int)PopupType.SpecialPackage).ToString());
		msgDef.AttributeMap = attMap;

		Manager.PopupManager.ShowPopup(OnPressSpecialPackagePopup, msgDef);
	}
	
	public void OnPressSpecialPackagePopup(PopupResponse response)
	{
		
		switch(response)
		{
		case PopupResponse.Confirm:
			// Purchase Bundle //
			if(Manager.NetworkEventManager.IsConnectedToInternet())
			{
				if(!string.IsNullOrEmpty(specialPackageKey))
				{
					Manager.MunerisWrapper.PurchasePackage(specialPackageKey);
				}
				
				specialPackageKey = string.Empty;
			}
			else
			{
				Localization loc = Localization.instance;
				Hashtable attMap = new Hashtable();
				attMap.Add ("PopupIcon", "caution_title");
				attMap.Add ("Title", loc.Get("txt_ConnectionError"));
				attMap.Add ("Message", loc.Get("txt_NoInternetAccessError"));
				attMap.Add ("OKButtonLabel", loc.Get ("txt_OK"));

				Definition msgDef = new Definition(((int)PopupType.MessageBox).ToString());
				msgDef.AttributeMap = attMap;
				
				Manager.PopupManager.ShowPopup(null, msgDef);
			}
			break;
		case PopupResponse.Cancel:
		case PopupResponse.Close:
			break;
		}
	}

}
