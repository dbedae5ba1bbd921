/*
 * Drives the PVP alert icon from network events and routes clicks on it. While enabled it listens
 * to the Photon manager's events: a joined room with two players makes the sprite pulse, and other
 * states or disconnects dim and hide it outside map selection. A click does nothing in PVP mode
 * and goes to the lobby check on the map selection scene. Otherwise, when the room holds two
 * players, a popup asks whether to take the challenge.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;
using System;

public class PVPAlert : MonoBehaviour
{
    [SerializeField]
    private UISprite pvpAlertSprite = null;
    [SerializeField]
    private UISprite arrow = null;
    public bool showArrow = false;

    // Use this for initialization
    void Start()
    {
        arrow.enabled = showArrow;
        // Disabling the component here calls OnDisable, which removes the handler that OnEnable
        // added, so no events arrive until the alert is enabled again.
        enabled = false;
        gameObject.SetActive(false);
        Transform postSheetTransform = transform.parent.transform.FindChild("Posts");
        Radical.DeactivateChildren(postSheetTransform);
    }

    public void OnEnable()
    {
        Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
    }

    public void OnDisable()
    {
        Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
    }

    public void OnClick()
    {
        
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP)
        {
            return;
        }
        

        if(Manager.SceneManager.CurrentScene == Scene.MapSelection)
        {
            HandleLobbyButtonClick();
            return;
        }
        // The challenge popup is offered only when the current room holds exactly two players, and
        // the network event manager's PressPVPAlertPopup is passed to the popup manager with it.
        if(Manager.PhotonNetworkManager.CurrentRoom != null && Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2)
        {
            Localization localizer = Localization.instance;
            //popup addOn
            Hashtable attrMap = new Hashtable();
            attrMap.Add("Title", " ");
            attrMap.Add("Message", localizer.Get("txt_ReadyForChallenge"));
            attrMap.Add("OKButtonLabel", localizer.Get("txt_Yes"));
            attrMap.Add("CancelButtonLabel", localizer.Get("txt_No"));

            string key = ((int)PopupDefinitionKey.Common).ToString();
            Definition definition = new Definition(key);
            definition.AttributeMap = attrMap;

            Manager.PopupManager.ShowPopup(Manager.NetworkEventManager.PressPVPAlertPopup, definition);
        }
    }

    public void HandleNetworkEvent(PhotonNetworkEvent e, System.Object data)
    {
        Debug.Log("****** " + name + " : " + e + " " + Manager.PhotonNetworkManager.State);
        // The arrow is reset to showArrow on every event, and FlashSprite may then turn it on in
        // AI mode.
        arrow.enabled = showArrow;
        // The client state is handled first; after a disconnect event the second switch leaves the
        // sprite hidden even if this branch flashed it.
        switch (Manager.PhotonNetworkManager.State)
        {
            case ClientState.Joined:
                // show alert icon when enemy ready
                if (Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2)
                {
                    FlashSprite();
                }
                break;
            default:
                // On the map selection scene the sprite is left as it is.
                if (pvpAlertSprite != null && Manager.SceneManager.CurrentScene != Scene.MapSelection)
                {
                    pvpAlertSprite.color = new Color(1, 1, 1, 0.3f);
                    pvpAlertSprite.enabled = false;
                }
                break;
        }

        switch (e)
        {
            case PhotonNetworkEvent.Disconnected:
            case PhotonNetworkEvent.PlayerDisconnected:
                if (pvpAlertSprite != null && Manager.SceneManager.CurrentScene != Scene.MapSelection)
                {
                    pvpAlertSprite.color = new Color(1, 1, 1, 0.3f);
                    pvpAlertSprite.enabled = false;
                }
                break;
        }
    }

    void FlashSprite()
    {
        if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.AI)
            arrow.enabled = true;
        // The collider is enabled so that the pulsing icon can be clicked.
        gameObject.GetComponent<Collider>().enabled = true;
        if (pvpAlertSprite != null)
        {
            pvpAlertSprite.enabled = true;
        }
        // Alpha goes from 0.3 to 1 and back each second; a repeated Joined event replaces the
        // running tween.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.3, "to", 1, "time", 1f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutQuint, "onupdate", "SetSpriteColor"));
    }

    void SetSpriteColor(float value)
    {
        if (pvpAlertSprite != null)
        {
            // Only the alpha changes; iTween calls this on each update with the tweened value.
            pvpAlertSprite.color = new Color(pvpAlertSprite.color.r, pvpAlertSprite.color.g, pvpAlertSprite.color.b, value);
        }
    }

    void HandleLobbyButtonClick()
    {
        bool isConnectedToInternet = Manager.NetworkEventManager.IsConnectedToInternet();
        bool isPassAcceptanceTest = Manager.NetworkEventManager.PassAcceptanceTest();
        // All three checks must pass to load the lobby; otherwise a warning popup with an OK
        // button is shown and a warning sound plays.
        bool isPhotonInitialized = Manager.PhotonNetworkManager.State != ClientState.Uninitialized;
        if (isConnectedToInternet && isPassAcceptanceTest && isPhotonInitialized)
        {
            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
        }
        else
        {
            Localization localizer = Localization.instance;
            Hashtable attrMap = new Hashtable();
            attrMap.Add("PopupIcon", "caution_title");
            attrMap.Add("Title", localizer.Get("txt_Warning"));

            // The message names the first failed check; when only the Photon check fails, no
            // Message entry is added.
            if (!isConnectedToInternet)
            {
                attrMap.Add("Message", localizer.Get("txt_JoinBattle"));
            }
            else if (!isPassAcceptanceTest)
            {
                attrMap.Add("Message", localizer.Get("txt_NetworkSlowMsg"));
            }
            attrMap.Add("OKButtonLabel", localizer.Get("txt_OK"));

            string key = ((int)PopupDefinitionKey.Common).ToString();
            Definition definition = new Definition(key);
            definition.AttributeMap = attrMap;

            Manager.PopupManager.ShowPopup(null, definition);
            Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Warning);
        }
    }
}
