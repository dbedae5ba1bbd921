/*
 * Drives the title screen: OnEnable wires six buttons to click handlers, which load scenes, open
 * external pages, call the wrapper for its more-apps and privacy screens, or show popups. Popups
 * are described by a Definition whose key is a PopupType value as text and whose AttributeMap
 * Hashtable carries labels and flags; Manager.PopupManager shows them and reports the choice to a
 * callback. Update handles the Escape key through exitPopupShowed, which PressExitPopup updates.
 * advBanner is filled by the ad button and read back by the banner popup's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TitleEventListener : MonoBehaviour {

    [SerializeField]
    private SoundControl soundControl;

    [SerializeField]
    private AudioClip introSFX;

    [SerializeField]
    private GameObject startBt;

    [SerializeField]
    private GameObject optionBt;

    [SerializeField]
    private GameObject moregameBt;

    [SerializeField]
    private GameObject likeBt;

    [SerializeField]
    private GameObject privacyBt;

    [SerializeField]
    private GameObject advBt;

    /// <summary>
    /// Latches the first start tap; it is never cleared here, so further taps during or after the
    /// half-second wait start no second scene load.
    /// </summary>
    private bool passStartGame;

    /// <summary>
    /// Set when the quit dialog opens and cleared only by its Cancel answer; while set, Escape with
    /// no popup showing quits at once.
    /// </summary>
    protected Boolean exitPopupShowed = false;

    /// <summary>
    /// Filled by OnClickAdv and read by OnClickBannerPopup, so the confirmed link is the one from
    /// the last fetch.
    /// </summary>
    Dictionary<String, String> advBanner = new Dictionary<string, string> ();

    /// <summary>
    /// Seeds the two banner keys; Add throws on a duplicate key, which cannot happen here because
    /// Start runs once per component.
    /// </summary>
    private void Start() {
        advBanner.Add (MunerisController.KEY_BANNER_URL, "market://details?id=com.example.escapelite");
        advBanner.Add (MunerisController.KEY_BANNER_IMG_URL, "http://cdn.example/banner/EscapeBanner.jpg");
    }

    private void OnEnable() {
        // Buttons without a UIButtonEventDispatcher stay unwired, with no error. Each handler is
        // removed before it is added, so that every enable leaves one.
        UIButtonEventDispatcher startBtEvent = startBt.GetComponent<UIButtonEventDispatcher>();
        if (startBtEvent != null) {
            startBtEvent.ClickHandler -= this.OnClickStartGame;
            startBtEvent.ClickHandler += this.OnClickStartGame;
        }

        UIButtonEventDispatcher optionBtEvent = optionBt.GetComponent<UIButtonEventDispatcher>();
        if (optionBtEvent != null) {
            optionBtEvent.ClickHandler -= this.OnClickOption;
            optionBtEvent.ClickHandler += this.OnClickOption;
        }

        UIButtonEventDispatcher moregameBtEvent = moregameBt.GetComponent<UIButtonEventDispatcher>();
        if (moregameBtEvent != null) {
            moregameBtEvent.ClickHandler -= this.OnClickMoreGame;
            moregameBtEvent.ClickHandler += this.OnClickMoreGame;
        }

        UIButtonEventDispatcher likeBtEvent = likeBt.GetComponent<UIButtonEventDispatcher>();
        if (likeBtEvent != null) {
            likeBtEvent.ClickHandler -= this.OnClickLike;
            likeBtEvent.ClickHandler += this.OnClickLike;
        }

        UIButtonEventDispatcher privacyBtEvent = privacyBt.GetComponent<UIButtonEventDispatcher>();
        if (privacyBtEvent != null) {
            privacyBtEvent.ClickHandler -= this.OnClickPrivacy;
            privacyBtEvent.ClickHandler += this.OnClickPrivacy;
        }

        UIButtonEventDispatcher advBtEvent = advBt.GetComponent<UIButtonEventDispatcher>();
        if (advBtEvent != null) {
            advBtEvent.ClickHandler -= this.OnClickAdv;
            advBtEvent.ClickHandler += this.OnClickAdv;
        }
    }

    private void OnClickStartGame(GameObject sender) {
        Debug.Log("OnClickStartGame");

        if (!passStartGame) {
            // The flag is set in the same call that starts the coroutine, so no second tap can get
            // in between.
            StartCoroutine(WaitAndPlay(0.5f));
            passStartGame = true;
        }
    }

    private void OnClickOption(GameObject sender) {
        Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Option);
    }

    private void OnClickMoreGame(GameObject sender) {
        Manager.MunerisWrapper.ShowMoreApps ();
    }

    private void OnClickLike(GameObject sender) {
        Application.OpenURL("http://www.facebook.com/pages/Example-Game-Community/000000000000000?ref=ts&fref=ts");
    }

    private void OnClickPrivacy(GameObject sender) {
        Manager.MunerisWrapper.ShowPrivacyPolicy ();
    }
         
    /// <summary>
    /// Online, the banner data is fetched again on each tap and an empty result shows nothing;
    /// offline, a message box with no callback explains the connection error.
    /// </summary>
    private void OnClickAdv(GameObject sender) {
        if (Manager.NetworkEventManager.IsConnectedToInternet ()) {
            advBanner = Manager.MunerisWrapper.GetAdvBanner ();
            if (advBanner.Count <= 0) {
                return;
            }

            Hashtable data = new Hashtable ();
            // Only the image address goes to the popup; the link stays in advBanner for the
            // Confirm callback. The indexer throws if the fetched map lacks the image key.
            data.Add (MunerisController.KEY_BANNER_IMG_URL, advBanner [MunerisController.KEY_BANNER_IMG_URL]);
            data.Add ("OKButtonVisible", true);

            int key = (int)PopupType.Banner;
            Definition def = new Definition (key.ToString ());
            def.AttributeMap = data;

            Manager.PopupManager.ShowPopup (OnClickBannerPopup, def);

        } else {
            Localization localMgr = Localization.instance;
            Hashtable data = new Hashtable ();
            data.Add ("PopupIcon", "caution_title");
            data.Add ("Title", localMgr.Get("txt_ConnectionError"));
            data.Add ("Message", localMgr.Get("txt_NetworkErrorMsg"));
            data.Add ("OKButtonLabel", localMgr.Get("txt_OK"));

            int key = (int)PopupType.MessageBox;
            Definition def = new Definition (key.ToString ());
            def.AttributeMap = data;

            Manager.PopupManager.ShowPopup (null, def);

        }
    }

    /// <summary>
    /// Only Confirm acts, opening the stored link; Cancel, Close and any other response do nothing.
    /// </summary>
    private void OnClickBannerPopup(PopupResponse response) {
        switch(response)
        {
        case PopupResponse.Confirm:
            Debug.Log ("Web Link: " + advBanner [MunerisController.KEY_BANNER_URL]);
            Application.OpenURL(advBanner[MunerisController.KEY_BANNER_URL]);
            break;
        case PopupResponse.Cancel:
            break;
        case PopupResponse.Close:
            break;
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so with Time.timeScale at 0 the scene load never happens.
    /// </summary>
    private IEnumerator WaitAndPlay(float delay) {
        yield return new WaitForSeconds(delay);
        Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UserProfile);
    }

    /// <summary>
    /// Escape first closes the top popup if any. Otherwise the first press shows the quit dialog,
    /// and a press while exitPopupShowed is still set quits without asking.
    /// </summary>
    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (Manager.PopupManager.IsShowing) {
                Manager.PopupManager.HideLastPopup();
            }
            else {
                if (!exitPopupShowed) {
                    exitPopupShowed = true;

                    Localization localMgr = Localization.instance;
                    Hashtable data = new Hashtable();
                    data.Add("Title", " ");
                    data.Add("Message", localMgr.Get("txt_QuitMessage"));
                    data.Add("OKButtonLabel", localMgr.Get("txt_OK"));
                    data.Add("CancelButtonLabel", localMgr.Get("txt_Cancel"));
                    data.Add("CloseButtonVisible", "false");

                    int key = (int)PopupType.ConfirmDialog;
                    Definition def = new Definition(key.ToString());
                    def.AttributeMap = data;

                    Manager.PopupManager.ShowPopup(PressExitPopup, def);
                }
                else {
                    exitPopupShowed = true;
                    Application.Quit();
                }
            }
        }
    }
    /// <summary>
    /// A Close answer falls through the switch and leaves exitPopupShowed set, so the next Escape
    /// with no popup open quits directly.
    /// </summary>
    private void PressExitPopup(PopupResponse response) {
        switch( response ) {
        case PopupResponse.Confirm:
            exitPopupShowed = true;
            Application.Quit();
            break;
        case PopupResponse.Cancel:
            exitPopupShowed = false;
            break;

        }
    }

    /// <summary>
    /// Quits only when the option text exactly equals the localized OK label, using ordinal string
    /// comparison; any other option is ignored.
    /// </summary>
    public void OnAlertClosed(string option) {
        Localization localMgr = Localization.instance;
        if (option.Equals(localMgr.Get("txt_OK"))) {
            Application.Quit();
        }
    }
}
