/*
 * Runs the options screen. On every enable it shows the version, wires each button's click handler
 * through UIButtonEventDispatcher and loads the saved volumes into the sliders. The sound button
 * slides between two positions with a TweenPosition: TriggerShowSoundSetting starts the slide, and
 * SoundButtonTweenEnd flips showingSoundsetting and shows or hides the volume panel. The slider
 * handlers save each volume to the user profile at once and reload audio. The back button and
 * Escape both call the scene manager's OnClickBack, and the language popup reloads this scene when
 * the language changes.
 */
using UnityEngine;
using System.Collections;
using System;

public class OptionPanel : MonoBehaviour {
  [SerializeField]
  private GameObject achButton = null;
  [SerializeField]
  private GameObject backButton = null;
  [SerializeField]
  private GameObject soundButton = null;
  [SerializeField]
  private GameObject tutorialButton = null;
  [SerializeField]
  private GameObject languageButton = null;
  [SerializeField]
  private GameObject csButton = null;
  [SerializeField]
  private UIPanel soundSettingPanel = null;
  [SerializeField]
  private GameObject touchBlock = null;
  [SerializeField]
  private UISlider sfxSlider = null;
  [SerializeField]
  private UISlider bgmSlider = null;
  [SerializeField]
  private UILabel versionLabel = null;
  [SerializeField]
  private GameObject tutorialManagerPrefeb = null;
  [SerializeField]
  private TutorialManager tutorialManager = null;

  /// <summary>
  /// Volumes last set by the sliders; ApplySetting writes them back to the profile.
  /// </summary>
  private float sfxVolume;
  private float bgmVolume;
  private TweenPosition soundButtonTween;
  /// <summary>
  /// True while the volume panel is open; it flips only when the slide ends, not when it starts.
  /// </summary>
  private bool showingSoundsetting = false;
  /// <summary>
  /// Language in the profile before the language popup opened, restored on Cancel or Close.
  /// </summary>
  private GameLanguage orgLanguage;

  void Update() {
    // Escape closes the topmost popup first; only with none showing does it go back, and unlike
    // the back button it does not run ApplySetting.
    if (Input.GetKeyDown(KeyCode.Escape)) {
      var popupManager = Manager.PopupManager;
      if (popupManager.IsShowing) {
        popupManager.HideLastPopup();
      } else {
        Manager.SceneManager.OnClickBack();
      }
    }
  }

  void Start() {
  }

  /// <summary>
  /// Click handlers are added on every enable, each removed first so that a disable and re-enable
  /// cycle leaves one subscription on each button.
  /// </summary>
  void OnEnable() {
    this.versionLabel.text = Manager.Version;
    
    var achComponent = this.achButton.GetComponent<UIButtonEventDispatcher>();
    if (achComponent != null) {
      // The achievements button is wired only when the current store string equals the name of
      // Manager.Store.Amazon; on any other store it is hidden.
      if (Manager.CurrentStore == Enum.GetName(typeof(Manager.Store), Manager.Store.Amazon)) {
        achComponent.ClickHandler -= HandleAchButtonClick;
        achComponent.ClickHandler += HandleAchButtonClick;
      } else {
        achButton.SetActive(false);
      }
    }
    
    var backButtonComponent = this.backButton.GetComponent<UIButtonEventDispatcher>();
    if (backButtonComponent != null) {
      backButtonComponent.ClickHandler -= HandleBackButtonClick;
      backButtonComponent.ClickHandler += HandleBackButtonClick;
    }
    
    var soundButtonComponent = this.soundButton.GetComponent<UIButtonEventDispatcher>();
    if (soundButtonComponent != null) {
      soundButtonComponent.ClickHandler -= HandleSoundButtonClick;
      soundButtonComponent.ClickHandler += HandleSoundButtonClick;
    }
    // The tween is fetched on each enable for TriggerShowSoundSetting to drive.
    this.soundButtonTween = this.soundButton.GetComponent<TweenPosition>();
    
    var tutorialButtonComponent = this.tutorialButton.GetComponent<UIButtonEventDispatcher>();
    if (tutorialButtonComponent != null) {
      tutorialButtonComponent.ClickHandler -= HandleTutorialButtonClick;
      tutorialButtonComponent.ClickHandler += HandleTutorialButtonClick;
    }

    var languageButtonComponent = this.languageButton.GetComponent<UIButtonEventDispatcher>();
    if (languageButtonComponent != null) {
      languageButtonComponent.ClickHandler -= LanguageButtonClick;
      languageButtonComponent.ClickHandler += LanguageButtonClick;
    }

    var csButtonComponent = this.csButton.GetComponent<UIButtonEventDispatcher>();
    if (csButtonComponent != null) {
      csButtonComponent.ClickHandler -= HandleCSButtonClick;
      csButtonComponent.ClickHandler += HandleCSButtonClick;
    }

    this.ResetUI();
  }

  /// <summary>
  /// Reloads both sliders from the profile, dropping any unsaved local value, and shows the volume
  /// panel only if it was left open.
  /// </summary>
  private void ResetUI() {
    this.sfxVolume = Manager.UserProfileManager.SoundEffectVolume;
    this.sfxSlider.sliderValue = this.sfxVolume;

    this.bgmVolume = Manager.UserProfileManager.BackgroundMusicVolume;
    this.bgmSlider.sliderValue = this.bgmVolume;

    this.soundSettingPanel.enabled = this.showingSoundsetting;
  }

  private void OnSFXSliderChange(float stepValue) {
    this.sfxVolume = stepValue;

    // The warning sound plays as a preview only when the value really changed, so moving the
    // slider back to its saved value stays silent.
    if (Manager.UserProfileManager.SoundEffectVolume != this.sfxVolume) {
      Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Warning, this.sfxVolume);
    }

    Manager.UserProfileManager.SoundEffectVolume = this.sfxVolume;
    Debug.Log("SFX Volume: " + sfxVolume);

    Manager.Audio.ReloadSoundVolume();
  }

  private void OnBGMSliderChange(float stepValue) {
    this.bgmVolume = stepValue;

    // Background music restarts at the new volume only on a real change.
    if (Manager.UserProfileManager.BackgroundMusicVolume != this.bgmVolume) {
      Manager.Audio.SoundControl.PlayBGMWithVolume(this.bgmVolume);
    }

    Manager.UserProfileManager.BackgroundMusicVolume = this.bgmVolume;
    Manager.Audio.ReloadSoundVolume();
  }

  /// <summary>
  /// The sound button's collider is off during the slide so it cannot be clicked twice. Opening
  /// slides it from x 0 to -220 at y 100 and closing slides it back; the volume panel stays hidden
  /// while it moves in either direction.
  /// </summary>
  private void TriggerShowSoundSetting() {
    this.soundButton.GetComponent<Collider>().enabled = false;
    
    if (this.showingSoundsetting == false) {
      this.soundButtonTween.from = new Vector3(0,100, 0);
      this.soundButtonTween.to = new Vector3(-220,100, 0);
    }
    else {
      this.soundButtonTween.to = new Vector3(0,100, 0);
      this.soundButtonTween.from = new Vector3(-220,100, 0);
    }
    // Reset rewinds the tween so it plays from the new from point.
    this.soundButtonTween.Reset();
    this.soundButtonTween.enabled = true;

    this.soundSettingPanel.enabled = false;
  }

  /// <summary>
  /// Flips the open state, re-enables the sound button and turns the touch blocker's collider on
  /// only while the panel is closed.
  /// </summary>
  private void SoundButtonTweenEnd() {
    this.showingSoundsetting = !this.showingSoundsetting;
    this.soundButton.GetComponent<Collider>().enabled = true;
    this.touchBlock.GetComponent<Collider>().enabled = !this.showingSoundsetting;
    this.soundSettingPanel.enabled = this.showingSoundsetting;
  }
  
  private void HandleAchButtonClick (GameObject sender)
  {
    if (Manager.CurrentStore == Enum.GetName(typeof(Manager.Store), Manager.Store.Amazon))
    {
      GameCircle.showAchievementsOverlay();
    }
  }
  
  private void HandleBackButtonClick (GameObject sender)
  {
    ApplySetting();
    Debug.Log("HandleBackButtonClick");
    
    Manager.SceneManager.OnClickBack();
  }
  
  private void HandleSoundButtonClick (GameObject sender)
  {
    this.TriggerShowSoundSetting();
    Debug.Log("HandleSoundButtonClick");
  }

  private void HandleTutorialButtonClick(GameObject sender)
  {
    // An open volume panel starts sliding shut before the tutorial scene loads.
    if (showingSoundsetting) {
      this.TriggerShowSoundSetting();
    }
    // The tutorial runs in PVE mode on the selected profile, with the tutorial manager enabled
    // before the game scene loads.
    Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;
    this.tutorialManager.enabled = true;
    Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
  }

  private void LanguageButtonClick(GameObject sender)
  {
    if (showingSoundsetting) {
      // An open volume panel starts sliding shut before the language popup shows.
      this.TriggerShowSoundSetting();
    }

    // Saved so Cancel or Close can undo a language chosen inside the popup.
    orgLanguage = Manager.UserProfileManager.CurrentLanguage;

    Hashtable popupAttrs = new Hashtable ();
    // The bracketed tag colours the text that follows it in the title.
    popupAttrs.Add("Title", Localization.instance.Get("txt_Language") + " - [00FFFF]" + Localization.instance.Get("txt_Eng"));
    popupAttrs.Add("OKButtonLabel", Localization.instance.Get("txt_OK"));
    popupAttrs.Add("CancelButtonLabel", Localization.instance.Get("txt_Cancel"));
    popupAttrs.Add("CloseButtonVisible", "False");
    
    string popupName = ((int)PopupType.Language).ToString();
    Definition popupDef = new Definition (popupName);
    popupDef.AttributeMap = popupAttrs;
    Manager.PopupManager.ShowPopup (LanguageResponse, popupDef);
  }

  private void HandleCSButtonClick(GameObject sender)
  {
    Manager.MunerisWrapper.ShowCustomerSupport();
  }
  
  /// <summary>
  /// Writes the local volumes back only where they differ from the profile, then reloads audio; the
  /// back button runs it before leaving.
  /// </summary>
  private void ApplySetting()
  {
    Debug.Log("ApplySetting");
    if (Manager.UserProfileManager.BackgroundMusicVolume != this.bgmVolume)
      Manager.UserProfileManager.BackgroundMusicVolume = this.bgmVolume;
    
    if (Manager.UserProfileManager.SoundEffectVolume != this.sfxVolume)
      Manager.UserProfileManager.SoundEffectVolume = this.sfxVolume;
    
    Manager.Audio.ReloadSoundVolume();
  }

  private void LanguageResponse(PopupResponse response)
  {
    switch (response) {
    case PopupResponse.Confirm:
      Debug.Log("Manager.UserProfileManager.CurrentLanguage = " + Enum.GetName(typeof(GameLanguage), Manager.UserProfileManager.CurrentLanguage));
      Debug.Log("orgLanguage = " + Enum.GetName(typeof(GameLanguage), orgLanguage));
      // Confirm compares the profile's language with the one saved before the popup; if they
      // differ, the localization table switches to the enum's name and the options scene reloads
      // so its labels show the new text.
      if (orgLanguage != Manager.UserProfileManager.CurrentLanguage) {
        //重新讀取語系表
        Localization.instance.currentLanguage = Enum.GetName(typeof(GameLanguage), Manager.UserProfileManager.CurrentLanguage);
        Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Option);
      }
      break;
    case PopupResponse.Cancel:
      Manager.UserProfileManager.CurrentLanguage = orgLanguage;
      break;
    case PopupResponse.Close:
      Manager.UserProfileManager.CurrentLanguage = orgLanguage;
      break;
    }
  }
}
