/*
 * Lets the player pick one of three heroes, shown as a rotating ring of sprites, and shows the
 * picked hero's stat pips, description, name image and level. Start reads the saved hero key,
 * captures each sprite's home position, places and shades the sprites, and builds the pip lookup
 * before the first SetupUserProfile. The arrow buttons step the index with wraparound, then
 * refresh the text and tween the sprites to their new slots. SetupUserProfile also writes the
 * choice back to the profile manager. Reset asks for confirmation before restoring the hero's
 * default profile and redrawing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserProfilePanel : MonoBehaviour {
	private const string IMAGE_STATUS_ON = "cookie_small";
	
	private const string KEY_STATUS_HP = "hpStatus";
	private const string KEY_STATUS_ATTACK = "attackStatus";
	private const string KEY_STATUS_RANGE = "rangeStatus";
	
	[SerializeField] GameObject backButton;
	[SerializeField] GameObject continueButton;
	[SerializeField] GameObject leftButton;
	[SerializeField] GameObject rightButton;
	[SerializeField] GameObject resetButton;
	[SerializeField] tk2dSprite[] heroImages;
	[SerializeField] UILabel heroDesc;
	[SerializeField] UILabel heroInfo;
	[SerializeField] UISprite heroNameSp;
	[SerializeField] GameObject[] statusSpriteObject;
	
	/// <summary>
	/// Per-hero position tween and home position, both in heroImages order.
	/// </summary>
	private List<TweenPosition> heroTweenPosition;
	private List<Vector3> heroPosition;
	
	private UserProfileManager userProfileMgr;
	/// <summary>
	/// Cache of each hero key's three stats in hp, attack and range order, read from the unit
	/// configuration.
	/// </summary>
	private Dictionary<string, List<int>> statusValue;
	/// <summary>
	/// Pip sprites per stat row, keyed by the index of the statusSpriteObject they were taken from.
	/// </summary>
	private Dictionary<int, List<UISprite>> statusSprites;
	
	/// <summary>
	/// Zero-based; hero key "HeroN" maps to index N - 1.
	/// </summary>
	private int selectHeroIndex;
	
	public void Start()
	{	
		userProfileMgr = Manager.UserProfileManager;
		// Strips the four-character prefix of the saved key; "Hero2" gives "2", so the index is 1.
		selectHeroIndex = int.Parse(userProfileMgr.GetSelectedHero().Substring(4)) - 1;
		
	    if (heroImages != null)
		{
			heroTweenPosition = new List<TweenPosition>();
			heroPosition = new List<Vector3>();
			
	        for (int i = 0; i < heroImages.Length; i++) 
			{  
				heroTweenPosition.Add(heroImages[i].GetComponent<TweenPosition>());
				heroTweenPosition[i].enabled = false;
				heroPosition.Add(heroImages[i].transform.localPosition);
			}
    	}
		
		for (int i = 0; i < heroImages.Length; i++)
		{
			// Rotates slots so the selected hero takes home position 0; adding 3 keeps the
			// dividend non-negative. With selectHeroIndex 1, hero 0 goes to slot 2, hero 1 to slot
			// 0 and hero 2 to slot 1.
			int index = (i + 3 - selectHeroIndex)%3;			
			heroImages[i].transform.localPosition = heroPosition[index];
			// The selected hero is full size and untinted, and the others are shrunk to 0.8 and
			// darkened.
			if (i == selectHeroIndex) 
			{
				heroImages[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				heroImages[i].color = new Color(1.0f, 1.0f, 1.0f);
			} else
			{
				heroImages[i].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				heroImages[i].color = new Color(0.2509804f, 0.2509804f, 0.2509804f);
			}
		}
		
		statusValue = new Dictionary<string, List<int>>();
		statusSprites = new Dictionary<int, List<UISprite>>();
		
		
		// Each stat row's pips are its child UISprites, in the order GetComponentsInChildren
		// returns them.
		for (int i = 0; i < statusSpriteObject.Length; i++)
		{
			UISprite[] sp = statusSpriteObject[i].GetComponentsInChildren<UISprite>();	
			statusSprites.Add(i, new List<UISprite>(sp));
		}
		
		AddStatusValue(userProfileMgr.GetSelectedHero());
		SetupUserProfile(selectHeroIndex);
	}
	
	/// <summary>
	/// Pending messages are checked only while no popup is up.
	/// </summary>
	private void Update()
	{
		if(!Manager.PopupManager.IsShowing)
		{
			Manager.MunerisWrapper.CheckMessages();
		}
		
		// Escape closes the topmost popup if one is showing, and otherwise acts as the back
		// button.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			PopupManager popupMgr = Manager.PopupManager;
				
			if (popupMgr.IsShowing)
			{
				popupMgr.HideLastPopup();
			} else {
				Manager.SceneManager.OnClickBack();
			}
		}
	}
	
	// Each handler is removed before it is added, so that every enable leaves one.
	public void OnEnable()
	{
		UIButtonEventDispatcher backButtonEvent = backButton.GetComponent<UIButtonEventDispatcher>();
		if(backButtonEvent != null) backButtonEvent.ClickHandler -= HandleBackButtonClick;
		if(backButtonEvent != null) backButtonEvent.ClickHandler += HandleBackButtonClick;
		
		UIButtonEventDispatcher continueButtonEvent = continueButton.GetComponent<UIButtonEventDispatcher>();
		if(continueButtonEvent != null) continueButtonEvent.ClickHandler -= HandleContinueButtonClick;
		if(continueButtonEvent != null) continueButtonEvent.ClickHandler += HandleContinueButtonClick;
		
		// left and right button
		UIButtonEventDispatcher leftButtonEvent = leftButton.GetComponent<UIButtonEventDispatcher>();
		if(leftButtonEvent != null) leftButtonEvent.ClickHandler -= OnClickArrowLeft;
		if(leftButtonEvent != null) leftButtonEvent.ClickHandler += OnClickArrowLeft;
		
		UIButtonEventDispatcher rightButtonEvent = rightButton.GetComponent<UIButtonEventDispatcher>();
		if(rightButtonEvent != null) rightButtonEvent.ClickHandler -= OnClickArrowRight;
		if(rightButtonEvent != null) rightButtonEvent.ClickHandler += OnClickArrowRight;
		
		// reset button
		UIButtonEventDispatcher resetButtonEvent = resetButton.GetComponent<UIButtonEventDispatcher>();
		if(resetButtonEvent != null) resetButtonEvent.ClickHandler -= HandleResetButtonClick;
		if(resetButtonEvent != null) resetButtonEvent.ClickHandler += HandleResetButtonClick;
	}
	
	/// <summary>
	/// Persists the hero for this index as selected, then redraws pips, description, name image and
	/// level from that hero's data.
	/// </summary>
	public bool SetupUserProfile(int heroIndex)
	{		
		string heroKey = ConvertIndexToHeroName(heroIndex);
		userProfileMgr.SetSelectedHero(heroKey);
		
		UserProfile profile = userProfileMgr.GetSelectedProfile();
		
		// Stats are loaded once per hero key, because AddStatusValue uses Dictionary.Add, which
		// throws on a key already present.
		if (!statusValue.ContainsKey(heroKey))
		{
			AddStatusValue(heroKey);
		}
		
		List<int> stats = statusValue[heroKey];
		
		for(int i = 0; i < stats.Count; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				// Row i shows its first stats[i] pips out of three: a stat of 2 lights pips 0 and
				// 1 and hides pip 2.
				statusSprites[i][j].enabled = j < stats[i];
			}
		}
		
		Definition heroConfigDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(heroKey);
		// The description text key is the configured Description value with "_long" appended.
		heroDesc.text = Localization.instance.Get(heroConfigDef.GetAttributeValue("Description") + "_long");
	
		Debug.Log("Hero Name:" + "img_charName_" + heroKey);
		// The sprite name itself comes through localization, so each language can point to its own
		// name image.
		heroNameSp.spriteName = Localization.instance.Get("img_charName_" + heroKey);
		heroNameSp.MakePixelPerfect();
		
		heroInfo.text = Localization.instance.Get("txt_Level") + " " + profile.HeroLevel;
	
		return true;
	}
	
	public void OnLocalize(Localization loc)
	{
		Debug.Log("OnLocalize called");
	}
	
	private void AddStatusValue(string heroKey)
	{
		ArmyUnitConfiguration armyUnitConfig = Manager.ArmyUnitConfig;
		
		Definition heroConfigDef = armyUnitConfig.GetDefinitionByInternalKey(heroKey);
		List<int> stats = new List<int>();
		
		// Each stat attribute must be a string holding an integer, or the cast or int.Parse
		// throws.
		stats.Add(int.Parse((string)heroConfigDef.AttributeMap[KEY_STATUS_HP]));
		stats.Add(int.Parse((string)heroConfigDef.AttributeMap[KEY_STATUS_ATTACK]));
		stats.Add(int.Parse((string)heroConfigDef.AttributeMap[KEY_STATUS_RANGE]));
		
		statusValue.Add(heroKey, stats);
	}
	
	private string ConvertIndexToHeroName(int index)
	{
		return "Hero" + (index + 1);
	}
	
	/// <summary>
	/// Tweens every sprite from where it is now to its new ring slot, and applies the same size and
	/// tint as Start.
	/// </summary>
	private void AnimateHeroSprite()
	{
		for (int i = 0; i < heroImages.Length; i++)
		{
			int index = (i + 3 - selectHeroIndex)%3;
			heroTweenPosition[i].from = heroTweenPosition[i].transform.localPosition;
			heroTweenPosition[i].to = heroPosition[index];
			heroTweenPosition[i].Reset();
			heroTweenPosition[i].enabled = true;
	
			if (i == selectHeroIndex)
			{
				heroImages[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				heroImages[i].color = new Color(1.0f, 1.0f, 1.0f);
			} else {
				heroImages[i].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				heroImages[i].color = new Color(0.2509804f, 0.2509804f, 0.2509804f);
			}
		}
	}
	
	/// <summary>
	/// Saves the selection again before the scene moves on.
	/// </summary>
	public void HandleContinueButtonClick(System.Object sender) 
	{
		Manager.UserProfileManager.SetSelectedHero(ConvertIndexToHeroName(selectHeroIndex));
		Manager.SceneManager.OnClickContinue();
	}
	
	public void HandleBackButtonClick(System.Object sender) 
	{
		Manager.SceneManager.OnClickBack();
	}
	
	public void HandleResetButtonClick(System.Object sender) 
	{
		Hashtable popupAttributes = new Hashtable();
		
		popupAttributes.Add("Title", "[FF0000]" + Localization.instance.Get("txt_Reset"));
		popupAttributes.Add("Message", Localization.instance.Get("txt_RestoreProfileMsg"));
		popupAttributes.Add("OKButtonLabel", Localization.instance.Get("txt_Reset"));
		popupAttributes.Add("CancelButtonLabel", Localization.instance.Get("txt_Cancel"));
		popupAttributes.Add("CloseButtonVisible", "False");
		popupAttributes.Add("PopupIcon", "caution_title");
		
		// The confirm dialog uses the integer value of PopupType.ConfirmDialog as its definition
		// id, with the close button hidden.
		string id = ((int)PopupType.ConfirmDialog).ToString();
		Definition customDef = new Definition(id);
		customDef.AttributeMap = popupAttributes;
		
		Manager.PopupManager.ShowPopup(PressResetMessage, customDef);
	}
	
	public void PressResetMessage(PopupResponse response)
	{
		switch (response)
		{
		case PopupResponse.Confirm:
			// Restores the current hero's profile to defaults, reloads it, and redraws so the
			// level reflects the reset.
			userProfileMgr.RestoreDefaultProfile(ConvertIndexToHeroName(selectHeroIndex));
			userProfileMgr.GetSelectedProfile().ReloadUserProfile();
			SetupUserProfile(selectHeroIndex);
			break;
		case PopupResponse.Cancel:
			// the popup will take care of the close
			break;
		case PopupResponse.Close:
			// close the popup - do nothing
			break;
		}
	}

	public void OnClickArrowLeft(GameObject sender) 
	{
		selectHeroIndex--;
		
		// Wraps 0 back to 2, treating the three heroes as a ring.
		if (selectHeroIndex < 0) selectHeroIndex = 2;
		
		SetupUserProfile(selectHeroIndex);
		AnimateHeroSprite();
	}
	
	public void OnClickArrowRight(GameObject sender) 
	{
		selectHeroIndex++;
		
		// Wraps 2 forward to 0.
		if (selectHeroIndex > 2) selectHeroIndex = 0;
		
		SetupUserProfile(selectHeroIndex);
		AnimateHeroSprite();
	}
}
