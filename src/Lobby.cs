/*
 * Runs the PVP lobby screen, switching between the lobby view (match buttons, friend list, panels)
 * and the ready page shown once two players share a Photon room. It connects to the master server
 * when idle and reacts to Photon state changes and to custom request/response events, each checked
 * by its own code. Matching starts from the challenge or random-match button; if the client is not
 * yet in the Photon lobby, the intent is kept in pendingCreateRoom or joinRandomMatch and retried
 * on the next room-list update. In the room, the two sides swap PVP profiles and then a start
 * request, and each side deducts 30 PVP points before loading the play scene. Handlers are
 * attached in OnEnable and detached in OnDisable.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;

public class Lobby : MonoBehaviour {
  #region private vars

  /// <summary>
  /// Counts room-creation attempts, raised both by PressChallengeButton and by the room-list retry
  /// in HandleNetworkEvent.
  /// </summary>
  private int retryCount = 0;

  #endregion

  #region public setget

  /// <summary>
  /// Start sets the list's Lobby back-reference; the list is hidden whenever the view leaves the
  /// browsing lobby.
  /// </summary>
  [SerializeField]
  private FriendList friendList;
  public FriendList FriendList {
    get { return friendList; }
    set { friendList = value; }
  }

  [SerializeField]
  private ReadyPage readyPage;
  public ReadyPage ReadyPage {
    get { return readyPage; }
    set { readyPage = value; }
  }

  [SerializeField]
  private LobbyBackButton backButton;

  [SerializeField]
  private StartButton startButton;
  public StartButton StartButton {
    get { return startButton; }
  }

  [SerializeField]
  private ChallengeButton challengeButton;

  [SerializeField]
  private RandomMatchButton randomMatchButton;

  [SerializeField]
  private LobbyUpgradeButton lobbyUpgradeButton;

  [SerializeField]
  private LoginFacebookButton facebookLoginButton;

  /// <summary>
  /// All panels are enabled or disabled together with the lobby view in ShowLobby.
  /// </summary>
  [SerializeField]
  private UIPanel[] panel;

  /// <summary>
  /// Status line for "loading" and "no friend online"; InitFacebook, HandleNetworkEvent and the
  /// Facebook reply handler toggle it.
  /// </summary>
  [SerializeField]
  private Transform stateMsgObject;

  [SerializeField]
  private UILabel stateMsg;

  /// <summary>
  /// True while the lobby view is showing, false on the ready page; ShowLobby sets it, and the
  /// handlers read it to decide whether a disconnect raises a popup.
  /// </summary>
  public bool showLobby;
  #endregion

  private Localization loc;
  /// <summary>
  /// Latches after the first FailedToConnect popup, so later failures in this component's lifetime
  /// show no popup; nothing in this class resets it.
  /// </summary>
  private bool showNetworkWarning = false;
  /// <summary>
  /// Set by PressChallengeButton; while true, room-list updates call CreateRoom instead of
  /// refreshing friends, and the match buttons are not restored. Cleared when a two-player room is
  /// joined.
  /// </summary>
  private bool pendingCreateRoom = false;
  /// <summary>
  /// Same role as pendingCreateRoom, for JoinRandomRoom.
  /// </summary>
  private bool joinRandomMatch = false;
  /// <summary>
  /// Non-empty while joining a named room; PlayerDisconnected then alerts even from the lobby view.
  /// Cleared on a full join, opponent disconnect and connection failure.
  /// </summary>
  private string joiningRoomName = string.Empty;
  public bool PendingCreateRoom {
    get {
      return pendingCreateRoom;
    }
    set {
      pendingCreateRoom = value;
    }
  }

  public bool JoinRandomMatch {
    get {
      return joinRandomMatch;
    }
    set {
      joinRandomMatch = value;
    }
  }

  public string JoiningRoomName {
    get {
      return joiningRoomName;
    }
    set {
      joiningRoomName = value;
    }
  }

  /// <summary>
  /// Registers itself with FriendList and NetworkEventManager, then picks the view: in PVP,
  /// anything short of a joined two-player room with enough points leaves the room and shows the
  /// lobby. Any other case re-sends this player's profile, resumes setup and shows the ready page.
  /// </summary>
  public void Start() {
    Debug.Log("--->>>Lobby Start");
    Manager.MunerisWrapper.CompleteAction("1stEntersPVP");
    loc = Localization.instance;
    // A mode of None becomes PVP, so the reconnect check below applies to it.
    if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.None) {
      Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;
    }

    friendList.Lobby = this;

    //init lobby related button
    if (challengeButton != null) {
      challengeButton.SetupButton(this);
    }

    if (randomMatchButton != null) {
      randomMatchButton.SetupButton(this);
    }

    //Facebook related button
    InitFacebook();

    Manager.NetworkEventManager.Lobby = this;

    //check for reconnect (network error)
    if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP &&
     (Manager.PhotonNetworkManager.State != ClientState.Joined ||
     Manager.PhotonNetworkManager.CurrentRoom.Players.Count != 2 ||
     !Manager.UserProfileManager.EnoughPvpPoint()) ) {
      // Example: state Joined but Players.Count is 1, so the room is left and the lobby view is
      // shown.
      Manager.PhotonNetworkManager.LeaveRoom();
      ShowLobby(true);
    } else {
      Hashtable sendData = new Hashtable();
      // The receiving handler replies with ReturnBool false if either key is missing, so both must
      // be present.
      sendData.Add(ParamKeyLobby.ReturnBool, false);
      sendData.Add(ParamKeyLobby.PVPProfile, Manager.UserProfileManager.PvpProfile);
      Manager.RequestManager.SendRequestPVPProfile(sendData);
      SendResponseStartSetup();
      ShowLobby(false);
    }

    // A message queued on NetworkEventManager is shown once here and cleared so it cannot
    // reappear.
    if (Manager.NetworkEventManager.PendingMessage != null) {
      ShowNetworkErrorPoup(loc.Get("txt_Alert"), Manager.NetworkEventManager.PendingMessage);
      Manager.NetworkEventManager.PendingMessage = null;
    }

    //connect to network
    Debug.Log(name + " Network state: " + Manager.PhotonNetworkManager.State);
    // Connects only from these three idle states; any connecting or joined state is left as it is.
    if (Manager.PhotonNetworkManager.State == ClientState.Disconnected ||
      Manager.PhotonNetworkManager.State == ClientState.DisconnectingFromGameserver ||
      Manager.PhotonNetworkManager.State == ClientState.Uninitialized) {
      Manager.PhotonNetworkManager.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0",
      Manager.NetworkEventManager.PlayerName);
    }


    // The pending reward popup appears only over the lobby view, never over the ready page.
    if (showLobby) {
      if (Manager.UserProfileManager.PendRewardList.Contains("8")) {
        Manager.DailyRewardManager.ShowRewardPopup("8");
      }
    }

    Debug.Log("end init lobby");
  }

  /// <summary>
  /// With a valid session, requests the user's data and friend list and shows "loading" until the
  /// friend reply updates the status line. Without a session, it only hides the status line.
  /// </summary>
  public void InitFacebook() {
    if (Manager.FacebookWrapper.IsSessionValid()) {
    SendFBRequestME();
    SendFBRequestFriendList();

    stateMsg.text = loc.Get("txt_Loading");
    stateMsgObject.gameObject.SetActive(true);
    } else {
      stateMsgObject.gameObject.SetActive(false);
    }
  }

  //start listen event
  public void OnEnable() {
    // Each custom handler receives every custom event and returns early unless the event carries
    // its own request or response code.
    Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;

    Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestStartGame;
    Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseStartGame;
    Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestPVPProfile;
    Manager.PhotonNetworkManager.CustomEventHandler += HandleResponsePVPProfile;
  }

  //stop listen event
  public void OnDisable() {
    Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
    Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestPVPProfile;
    Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponsePVPProfile;
    Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestStartGame;
    Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponseStartGame;
  }

  //show lobby object vs ready page
  public void ShowLobby(bool show) {
    showLobby = show;
    challengeButton.Visible = show;
    randomMatchButton.Visible = show;
    lobbyUpgradeButton.Visible = show;
    for (int i = 0; i < panel.Length; i++) {
      panel[i].enabled = show;
    }
    // With a session, or on the ready page, the login button is hidden and the status line follows
    // show. Otherwise the status line is left as is and the login button follows show.
    if (Manager.FacebookWrapper.IsSessionValid() || !showLobby) {
      facebookLoginButton.Visible = false;
      stateMsgObject.gameObject.SetActive(show);
    } else {
      facebookLoginButton.Visible = show;
    }

    readyPage.Show(!show);

    //check hostInLobby
    if (Manager.PhotonNetworkManager.CurrentRoom != null) {
      // Inside a room, a start state of None becomes WaitingSetup.
      if (Manager.NetworkEventManager.StartGameState == StartGameState.None) {
        Manager.NetworkEventManager.StartGameState = StartGameState.WaitingSetup;
      }
      // Only the host or a FakePVP match gets the start button, and only on the ready page.
      if ((Manager.PhotonNetworkManager.IsHost() || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP) && !show) {
        startButton.Visible = true;
      } else {
        startButton.Visible = false;
      }
    }

    // Runs after the room block, so a WaitingSetup just set there is overwritten with Normal when
    // the lobby is shown, and the start button ends hidden.
    if (showLobby) {
      Debug.Log("tagtag");
      Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
      Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
      startButton.Visible = false;
      Manager.NetworkEventManager.HostInLobby = false;
    } else {
      friendList.HideFriendList();
    }

    startButton.SetupButton(this);
    backButton.SetupButton(!show);
  }

  public void ExitLobby() {
    Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
  }

  /// <summary>
  /// Ignored outside the Lobby scene. Each event passes through two switches in turn: first on the
  /// client's current state, then on the event type.
  /// </summary>
  public void HandleNetworkEvent(PhotonNetworkEvent e, object data) {
    if (Manager.SceneManager.CurrentScene != Scene.Lobby) {
      return;
    }
    Debug.Log("**** " + name + " : " + e + " " + Manager.PhotonNetworkManager.State);
    switch (Manager.PhotonNetworkManager.State) {
    case ClientState.ConnectingToGameserver:
    case ClientState.Disconnecting:
      friendList.HideFriendList();
      break;
    case ClientState.ConnectedToMaster:
    case ClientState.JoinedLobby:
    case ClientState.ConnectingToMasterserver:
      // Match buttons come back only when no match request is pending; a FakePVP start button
      // stays as it is.
      if (!pendingCreateRoom && !joinRandomMatch) {
        challengeButton.Visible = true;
        randomMatchButton.Visible = true;
        lobbyUpgradeButton.Visible = true;
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode != GamePlayMode.FakePVP) {
          startButton.Visible = false;
        }
      }
      break;
    case ClientState.Joined:
      // A full room of 2 moves to the ready page and clears all pending match state; with 1 player
      // the client keeps waiting.
      if (Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2) {
        ShowLobby(false);
        pendingCreateRoom = false;
        joinRandomMatch = false;
        joiningRoomName = string.Empty;
      }
      friendList.HideFriendList();
      break;
    default:
      break;
    }
    Debug.Log("Handled Lobby");

    switch (e) {
    case PhotonNetworkEvent.RoomListUpdate:
      // Room-list updates also serve as the retry point: a pending challenge calls CreateRoom and
      // a pending random match calls JoinRandomRoom, and both can fire in the same update.
      if (!pendingCreateRoom && !joinRandomMatch) {
        if (showLobby) {
          friendList.UpdateRoomList();
        }
        if (Manager.FacebookWrapper.IsSessionValid()) {
          if (friendList.PlayerList.Count == 0) {
            stateMsgObject.gameObject.SetActive(true);
            stateMsg.text = loc.Get("txt_NoFriendOnline");
          } else {
            stateMsgObject.gameObject.SetActive(false);
          }
        } else {
          stateMsgObject.gameObject.SetActive(false);
        }
      } else {
        if (pendingCreateRoom) {
          retryCount++;
          Manager.NetworkEventManager.CreateRoom(1);
        }
        if (joinRandomMatch) {
          Manager.NetworkEventManager.JoinRandomRoom(1);
        }
      }
      break;
    case PhotonNetworkEvent.JoinedLobby: // back from room
      break;
    case PhotonNetworkEvent.Disconnected:
      // Only a real PVP client on the ready page reacts: it closes the top popup, alerts, and
      // returns to the lobby view.
      if (Manager.UserProfileManager.GetSelectedProfile().GameMode != GamePlayMode.FakePVP &&
    !showLobby) {
        Manager.PopupManager.HideLastPopup();
        ShowNetworkErrorPoup(loc.Get("txt_Alert"), loc.Get("txt_PlayerDisconnectLobby"));
        ShowLobby(true);
      }
      break;
    case PhotonNetworkEvent.PlayerDisconnected:
      // Alerts when on the ready page or while joining a named room; in every case it clears
      // ClientReady and leaves the room.
      if (!showLobby || joiningRoomName != string.Empty) {
        ShowNetworkErrorPoup(loc.Get("txt_Alert"), loc.Get("txt_OpponentDisconnectLobby"));
        ShowLobby(true);
        joiningRoomName = string.Empty;
      }
      Manager.NetworkEventManager.ClientReady = false;
      Manager.PhotonNetworkManager.LeaveRoom();
      break;
    case PhotonNetworkEvent.FailedToConnect:
      // The popup appears once, but the lobby view and the join name are reset on every failure.
      if (!showNetworkWarning) {
        ShowNetworkConnectionErrorPoup(loc.Get("txt_NetworkErrorMsg"));
        showNetworkWarning = true;
      }
      ShowLobby(true);
      joiningRoomName = string.Empty;
      break;
    default:

      break;
    }
    Debug.Log("Handled Connect");
  }
  /// <summary>
  /// Answers a profile request by storing the sender's profile as EnemyProfile and replying with
  /// this player's profile and ReturnBool true. sendData is the same Hashtable as evData, so the
  /// reply is written into the received table.
  /// </summary>
  public void HandleRequestPVPProfile(byte eventCode, Hashtable evData) {
    if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.PVPProfile, evData)) {
      return;
    }
    Hashtable sendData = evData;
    // A request missing either key gets ReturnBool false, and EnemyProfile stays unchanged.
    if (!evData.Contains(ParamKeyLobby.ReturnBool) ||
      !evData.Contains(ParamKeyLobby.PVPProfile)) {
      Debug.Log("Require ParamKeyLobby not found");
      sendData.Add(ParamKeyLobby.ReturnBool, false);
      Manager.ResponseManager.SendResponsePVPProfile(sendData);
      return;
    }

    Manager.UserProfileManager.EnemyProfile = (PVPProfile) evData[ParamKeyLobby.PVPProfile];
    readyPage.EnemyInfo.RefreshInfo();
    Manager.NetworkEventManager.HostInLobby = true;

    sendData[ParamKeyLobby.ReturnBool] = true;
    sendData[ParamKeyLobby.PVPProfile] = Manager.UserProfileManager.PvpProfile;

    // The UI is touched only while still in the Lobby scene, but the reply is sent either way.
    if (Manager.SceneManager.CurrentScene == Scene.Lobby) {
      readyPage.Show(true);
      if (Manager.PhotonNetworkManager.IsHost()) {
        Manager.NetworkEventManager.HostInLobby = true;
        startButton.Visible = true;
      } else {
        startButton.Visible = false;
      }
    }
    Manager.ResponseManager.SendResponsePVPProfile(sendData);
  }

  /// <summary>
  /// Only a reply with ReturnBool true stores the enemy profile, plays the ready sound and sets the
  /// start button; a false value or a missing key changes nothing.
  /// </summary>
  public void HandleResponsePVPProfile(byte eventCode, Hashtable evData) {
    if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.PVPProfile, evData)) {
      return;
    }
    if (!evData.Contains(ParamKeyLobby.ReturnBool) ||
      !evData.Contains(ParamKeyLobby.PVPProfile)) {
      Debug.Log("Require ParamKeyLobby not found");
      return;
    }
    if ((bool) evData[ParamKeyLobby.ReturnBool]) {
      if (Manager.PhotonNetworkManager.IsHost()) {
        Manager.NetworkEventManager.HostInLobby = true;
        startButton.Visible = true;
      } else {
        startButton.Visible = false;
      }

      Manager.UserProfileManager.EnemyProfile = (PVPProfile) evData[ParamKeyLobby.PVPProfile];
      Manager.Audio.SoundControl.PlaySFX((int)SoundControl.LobbySFX.Ready);
      readyPage.EnemyInfo.RefreshInfo();
    }
  }

  /// <summary>
  /// Receiving side of the start handshake. It replies with ReturnBool true, deducts 30 points
  /// (example: 100 becomes 70), resets both start states and loads PlayGame. The reply goes out
  /// before the scene load.
  /// </summary>
  public void HandleRequestStartGame(byte eventCode, Hashtable evData) {
    Hashtable sendData = evData;
    if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SendStartGame, evData)) {
      return;
    }
    if (!evData.ContainsKey(ParamKeyLobby.ReturnBool)) {
      Debug.Log("ParamKeyLobby.ReturnBool not found");
      sendData.Add(ParamKeyLobby.ReturnBool, false);
      Manager.ResponseManager.SendResponseStartGame(sendData);
      return;
    }

    Debug.Log("tagtag");
    sendData[ParamKeyLobby.ReturnBool] = true;
    Manager.UserProfileManager.PvpPoint -= 30f;
    Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
    Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
    Manager.ResponseManager.SendResponseStartGame(sendData);

    Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
  }

  /// <summary>
  /// Requesting side: on ReturnBool true it makes the same 30-point deduction and state reset as
  /// HandleRequestStartGame, then loads PlayGame.
  /// </summary>
  public void HandleResponseStartGame(byte eventCode, Hashtable evData) {
    if (!Manager.ResponseManager.CheckCustomResponseCode(
      CustomResponse.StartGame, evData)) {
      return;
    }

    if (!evData.ContainsKey(ParamKeyLobby.ReturnBool)) {
      Debug.Log("ParamKeyLobby.ReturnBool not found");
      return;
    }

    if ((bool) evData[ParamKeyLobby.ReturnBool]) {
      Debug.Log("tagtag");
      Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
      Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
      Manager.UserProfileManager.PvpPoint -= 30f;
      Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
    }
  }

  /// <summary>
  /// Only a non-host PVP client whose start state is WaitingStartGame sends the setup response;
  /// Start calls this on the ready-page path.
  /// </summary>
  private void SendResponseStartSetup() {
    if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP &&
      !Manager.PhotonNetworkManager.IsHost() &&
      Manager.NetworkEventManager.StartGameState == StartGameState.WaitingStartGame) {
      Manager.NetworkEventManager.SendResponseStartSetup();
    }
  }

  /// <summary>
  /// Buttons add or subtract 10 PVP points, and a label shows the preferred server region cast to
  /// ServerRegion.
  /// </summary>
  public void OnGUI2() {
    Vector2 pos = new Vector2(Screen.width - 100, Screen.height / 2);
    if (GUI.Button(new Rect(pos.x, pos.y + 40, 100, 40), "+10 energy")) {
      Manager.UserProfileManager.PvpPoint += 10;
    }
    if (GUI.Button(new Rect(pos.x, pos.y + 80, 100, 40), "-10 energy")) {
      Manager.UserProfileManager.PvpPoint -= 10;
    }
    GUI.color = Color.black;
    GUI.Label(new Rect(10, 10, 120, 20), ((ServerRegion) Manager.PhotonNetworkManager.perferServerRegion).ToString());
  }

  /// <summary>
  /// Switches to the ready page through ShowLobby(false).
  /// </summary>
  public void ReceiveClientFinishSetup() {
    ShowLobby(false);
  }

  // return false if connection error has been shown
  public bool CheckValidConnectionState() {
    // Both checks always run, so an offline client that also fails the acceptance test sees two
    // popups; either failure returns false.
    bool isNetworkOK = Manager.NetworkEventManager.IsConnectedToInternet();
    bool passServerTest = Manager.NetworkEventManager.PassAcceptanceTest();
    bool ok = true;
    if (!isNetworkOK) {
      ShowNetworkConnectionErrorPoup(loc.Get("txt_NetworkErrorMsg"));
      ok = false;
    }
    if (!passServerTest) {
      ShowNetworkConnectionErrorPoup(loc.Get("txt_NetworkSlowMsg"));
      ok = false;
    }
    return ok;
  }

  // return false if the not-enough-points popup has been shown
  public bool CheckEnoughPvpPoint() {
    if (!Manager.UserProfileManager.EnoughPvpPoint()) {
      ShowPvpPointNotEnoughErrorPoup();
      return false;
    }
    return true;
  }

  /// <summary>
  /// Prompt with a single Back button and no callback, so dismissing it only closes it.
  /// </summary>
  public void ShowNetworkErrorPoup(string title, string message) {
    Debug.Log("------ ShowNetworkErrorPoup");
    Hashtable popupAttrs = new Hashtable();
    popupAttrs.Add("Title", title);
    popupAttrs.Add("PopupIcon", "caution_title");
    popupAttrs.Add("Message", message);
    popupAttrs.Add("OKButtonLabel",
      Localization.instance.Get("txt_Back"));
    popupAttrs.Add("CloseButtonVisible", "false");
    string popupKey = ((int) PopupName.PromptPopup).ToString();
    Definition configAttr = new Definition(popupKey);
    configAttr.AttributeMap = popupAttrs;
    Manager.PopupManager.ShowPopup(null, configAttr);
  }

  /// <summary>
  /// Confirming this popup exits to map selection through PressNetworkConnectionErrorPoup; any
  /// other response keeps the player in the lobby.
  /// </summary>
  public void ShowNetworkConnectionErrorPoup(string message) {
    Hashtable popupAttrs = new Hashtable();
    popupAttrs.Add("PopupIcon", "caution_title");
    popupAttrs.Add("Title", loc.Get("txt_ConnectionError"));
    popupAttrs.Add("Message", message);
    popupAttrs.Add("OKButtonLabel", loc.Get("txt_OK"));
    string popupKey = ((int) PopupName.ConfirmPopup).ToString();
    Definition configAttr = new Definition(popupKey);
    configAttr.AttributeMap = popupAttrs;
    Manager.PopupManager.ShowPopup(PressNetworkConnectionErrorPoup, configAttr);
  }

  private void PressNetworkConnectionErrorPoup(PopupResponse response) {
    switch (response) {
    case PopupResponse.Confirm:
      ExitLobby();
      break;
    case PopupResponse.Cancel:
      break;
    case PopupResponse.Close:
      break;
    }
  }

  /// <summary>
  /// The message is filled, in order, with the localized name of the selected hero's unit and of
  /// the item definition looked up above.
  /// </summary>
  public void ShowPvpPointNotEnoughErrorPoup() {
    Definition itemInfo =
      Manager.ItemConfig.GetDefinitionByInternalKey("CI20_EPPotion");
    Hashtable popupAttrs = new Hashtable();
    popupAttrs.Add("Title", loc.Get("txt_Warning"));
    popupAttrs.Add("PopupIcon", "caution_title");
    Definition unitDef =
      Manager.ArmyUnitConfig.GetDefinitionByInternalKey(
      Manager.UserProfileManager.GetSelectedProfile().HeroKey);
    popupAttrs.Add("Message",
      string.Format(
        loc.Get("txt_EnergyNotEnough"),
        loc.Get((string) unitDef.AttributeMap["name"]),
        loc.Get((string) itemInfo.AttributeMap["name"])));
    popupAttrs.Add("OKButtonLabel",
      loc.Get("txt_Back"));
    popupAttrs.Add("CloseButtonVisible", "false");
    string popupKey = ((int) PopupName.PromptPopup).ToString();
    Definition configAttr = new Definition(popupKey);
    configAttr.AttributeMap = popupAttrs;
    Manager.PopupManager.ShowPopup(null, configAttr);
  }

  /// <summary>
  /// Disconnects right after showing the prompt; Confirm then reconnects to the master server
  /// through PressJoinRoomFailPopup.
  /// </summary>
  public void ShowJoinRoomErrorPoup() {
    Hashtable popupAttrs = new Hashtable();
    popupAttrs.Add("Title", " ");
    popupAttrs.Add("Message", loc.Get("txt_JoinFailMsg"));
    popupAttrs.Add("OKButtonLabel",
      loc.Get("txt_Back"));
    popupAttrs.Add("CloseButtonVisible", "false");
    string popupKey = ((int) PopupName.PromptPopup).ToString();
    Definition configAttr = new Definition(popupKey);
    configAttr.AttributeMap = popupAttrs;
    Manager.PopupManager.ShowPopup(PressJoinRoomFailPopup, configAttr);
    Manager.PhotonNetworkManager.Disconnect();
  }

  private void PressJoinRoomFailPopup(PopupResponse response) {
    switch (response) {
    case PopupResponse.Confirm:
      Manager.PhotonNetworkManager.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0",
        Manager.NetworkEventManager.PlayerName);
      break;
    case PopupResponse.Cancel:
      break;
    case PopupResponse.Close:
      break;
    }
  }

  /// <summary>
  /// Graph GET for the user's friends, asking for the name, id and picture fields.
  /// </summary>
  private void SendFBRequestFriendList() {
    Debug.Log("SendFBRequestFriendList");
    var parameters = new System.Collections.Generic.Dictionary<string, string>();
    parameters.Add("fields", "name,id,picture");
    Manager.FacebookWrapper.RestRequest("me/friends", "GET", parameters);
  }

  private void SendFBRequestME() {
    Debug.Log("SendFBRequestME");
  }

  /// <summary>
  /// Repeats InitFacebook's request sequence and loading status, then posts a feed item.
  /// </summary>
  private void FacebookLoginSuccess() {
    Debug.Log(name + " FacebookLoginSuccess call back " + name);
    SendFBRequestME();
    SendFBRequestFriendList();

    stateMsg.text = loc.Get("txt_Loading");
    stateMsgObject.gameObject.SetActive(true);
    Manager.FacebookWrapper.PostFeed();
    Manager.MunerisWrapper.CompleteAction("FBLogin");
  }

  private void FacebookLoginFailed(Prime31.P31Error error) {
    Debug.Log(name + " Facebook login failed: " + error.ToString());
  }

  /// <summary>
  /// Parses the reply as JSON and adds its "data" array to the friend list. The status line shows
  /// "no friend online" when the player list is empty. On the lobby view it refreshes rooms first
  /// and disconnects from Photon last.
  /// </summary>
  private void FacebookReceivedCustomRequest(object obj) {
    Debug.Log(name + " facebookReceivedCustomRequest");
    string data = obj.ToString();
    var dict = SimpleJSON.JSON.Parse(data);
    SimpleJSON.JSONArray friends = dict["data"].AsArray;

    friendList.AddFriends(friends);
    if (showLobby) {
    friendList.UpdateRoomList();
    }
    if (friendList.PlayerList.Count == 0) {
      stateMsgObject.gameObject.SetActive(true);
      stateMsg.text = loc.Get("txt_NoFriendOnline");
    } else {
      stateMsgObject.gameObject.SetActive(false);
    }

    if (showLobby) {
    Manager.PhotonNetworkManager.Disconnect();
    }
  }

  private void FacebookCustomRequestFailed(Prime31.P31Error error) {
    Debug.Log(name + "facebookCustomRequestFailed failed: " + error.ToString());
  }

  /// <summary>
  /// Creates the room at once only when already in the Photon lobby; otherwise the flag makes the
  /// next RoomListUpdate do it. The flag is set either way, so any room-list update before the room
  /// fills calls CreateRoom again.
  /// </summary>
  public void PressChallengeButton() {
    Debug.Log("PressChallengeButton " + Manager.PhotonNetworkManager.State);
    if (Manager.PhotonNetworkManager.State == ClientState.JoinedLobby) {
      retryCount++;
      Manager.NetworkEventManager.CreateRoom(1);
    }
    friendList.HideFriendList();
    pendingCreateRoom = true;
    Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);
  }

  /// <summary>
  /// Same pattern as PressChallengeButton with JoinRandomRoom, and it also hides the status line.
  /// </summary>
  public void PressRandomMatchButton() {
    Debug.Log("PressRandomMatchButton " + Manager.PhotonNetworkManager.State);
    if (Manager.PhotonNetworkManager.State == ClientState.JoinedLobby) {
      Debug.Log("Join immediately " + Manager.PhotonNetworkManager.State);
      Manager.NetworkEventManager.JoinRandomRoom(1);
    }
    friendList.HideFriendList();
    stateMsgObject.gameObject.SetActive(false);
    joinRandomMatch = true;
    Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);
  }

  public void PressJoinButton() {
    Debug.Log("PressJoinButton " + Manager.PhotonNetworkManager.State);
    Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);
  }

  /// <summary>
  /// FakePVP: if the client side already waits to start, it deducts 30 points and plays; otherwise
  /// it goes to SelectionMenu. Real PVP does nothing unless ClientReady. It then either sends the
  /// start request, with loading left to the true reply, or sends the setup request and goes to
  /// SelectionMenu.
  /// </summary>
  public void PressStartButton() {
    if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP) {
      if (Manager.NetworkEventManager.ClientStartState == StartGameState.WaitingStartGame) {
        Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
        Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
        Manager.UserProfileManager.PvpPoint -= 30f;
        Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
      } else {
        Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu);
      }
    } else {
      if (Manager.NetworkEventManager.ClientReady) {
        if (Manager.NetworkEventManager.ClientStartState == StartGameState.WaitingStartGame) {
          Hashtable sendData = new Hashtable();
          sendData.Add(ParamKeyLobby.ReturnBool, false);
          Manager.RequestManager.SendRequestStartGame(sendData);
        } else {
          Hashtable sendData = new Hashtable();
          sendData.Add(ParamKeyLobby.ReturnBool, false);
          Manager.RequestManager.SendRequestStartSetup(sendData);

          Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu);
        }
      }
    }
  }

  /// <summary>
  /// Resets the mode to PVP and both start states; the room itself is left by the caller, as
  /// LobbyBackButton calls LeaveRoom first.
  /// </summary>
  public void PressLeaveRoomButton() {
    ShowLobby(true);
    Debug.Log("tagtag");
    Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;
    Manager.NetworkEventManager.StartGameState = StartGameState.Normal;
    Manager.NetworkEventManager.ClientStartState = StartGameState.Normal;
  }
}
