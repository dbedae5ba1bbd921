using System;
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// Start handshake of a PVP match: None on entering a room, WaitingSetup once the ready page
/// shows, WaitingStartGame once a side has gone to set up its army, Normal when reset, and
/// NetworkGameStart once the battle has really started on both sides.
/// </summary>
public enum StartGameState
{
	None,
	Normal,
	WaitingSetup,
	WaitingStartGame,
	NetworkGameStart
}

/// <summary>
/// Runs the PVP session from the Manager object: services the Photon client every frame, makes
/// and joins the two-player rooms, and keeps the start handshake of both players.
/// </summary>
public class NetworkEventManager : MonoBehaviour
{
	/// <summary>
	/// Slowest answer of the game server, in milliseconds, that still passes the acceptance test.
	/// </summary>
	private const int MAX_ROUND_TRIP_TIME = 300;

	private int createRetry;
	private int joinRetry;
	/// <summary>
	/// Raised after each failed creation, so the next try uses another room name.
	/// </summary>
	private int roomSerial;

	public Lobby Lobby { get; set; }
	/// <summary>
	/// A disconnect or the opponent leaving away from the lobby while a match is set up (the army
	/// setup, say): shown once by the next Lobby.Start.
	/// </summary>
	public string PendingMessage { get; set; }
	public StartGameState StartGameState { get; set; }
	public StartGameState ClientStartState { get; set; }
	/// <summary>
	/// The host has sent its profile from the lobby.
	/// </summary>
	public bool HostInLobby { get; set; }
	/// <summary>
	/// The other player has sent its profile, so the host may start.
	/// </summary>
	public bool ClientReady { get; set; }

	/// <summary>
	/// The name this player shows in rooms: made once and kept in PlayerPrefs.
	/// </summary>
	public string PlayerName
	{
		get
		{
			if (!PlayerPrefs.HasKey("PlayerName"))
			{
				PlayerPrefs.SetString("PlayerName", "Player" + UnityEngine.Random.Range(1000, 10000));
			}
			return PlayerPrefs.GetString("PlayerName");
		}
	}

	public void Awake()
	{
		Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
		Manager.PhotonNetworkManager.CustomEventHandler += HandleCustomEvent;
	}

	public void OnDestroy()
	{
		Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
		Manager.PhotonNetworkManager.CustomEventHandler -= HandleCustomEvent;
	}

	public void Update()
	{
		Manager.PhotonNetworkManager.Service();
	}

	/// <summary>
	/// Going to set up the army for a match: the computer opponent of FakePVP is ready at once.
	/// </summary>
	public void OnLevelWasLoaded(int level)
	{
		if (Manager.SceneManager.CurrentScene == Scene.SelectionMenu && StartGameState == StartGameState.WaitingSetup)
		{
			StartGameState = StartGameState.WaitingStartGame;
			if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
			{
				ClientStartState = StartGameState.WaitingStartGame;
			}
		}
	}

	public bool IsConnectedToInternet()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public bool PassAcceptanceTest()
	{
		return GameServerStandIn.AcceptanceTest(MAX_ROUND_TRIP_TIME);
	}

	/// <summary>
	/// Makes a two-player room named for this player that friends may join; retry is how many
	/// more names to try when the name is taken.
	/// </summary>
	public void CreateRoom(int retry = 0)
	{
		createRetry = retry;
		ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
		FacebookWrapper signIn = Manager.FacebookWrapper;
		properties["HostPlayer"] = signIn.IsSessionValid() ? signIn.UserName : PlayerName;
		properties["HostPlayerID"] = signIn.IsSessionValid() ? signIn.UserId : string.Empty;
		properties["AllowJoin"] = true;
		ShareProfile();
		Manager.PhotonNetworkManager.OpCreateRoom(roomSerial == 0 ? PlayerName : PlayerName + " " + roomSerial, 2, properties);
	}

	/// <summary>
	/// Joins any room with a free place; without one, makes a room (retry more than 0) to wait in.
	/// </summary>
	public void JoinRandomRoom(int retry)
	{
		joinRetry = retry;
		ShareProfile();
		Manager.PhotonNetworkManager.OpJoinRandomRoom();
	}

	public void JoinRoom(string roomName)
	{
		ShareProfile();
		Manager.PhotonNetworkManager.OpJoinRoom(roomName);
	}

	/// <summary>
	/// The non-host has finished setting up and waits for the host's start.
	/// </summary>
	public void SendResponseStartSetup()
	{
		Hashtable data = new Hashtable();
		data.Add(ParamKeyLobby.ReturnBool, true);
		Manager.ResponseManager.SendResponseStartSetup(data);
	}

	/// <summary>
	/// Seconds until the next PVP point comes back.
	/// </summary>
	public int GetNextPvpRemainTime()
	{
		return (int)Math.Ceiling(Manager.UserProfileManager.LastPvpPointTime + UserProfileManager.PVP_POINT_INTERVAL - Time.time);
	}

	/// <summary>
	/// Answer to the challenge popup of the PVP alert: yes goes to the lobby's ready page, any other
	/// answer leaves the room and so turns the challenger away.
	/// </summary>
	public void PressPVPAlertPopup(PopupResponse response)
	{
		if (response == PopupResponse.Confirm)
		{
			Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;
			Manager.UserProfileManager.ReloadPVPProfile();
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
		}
		else
		{
			Manager.PhotonNetworkManager.LeaveRoom();
		}
	}

	/// <summary>
	/// The profile goes with this player into the room, so a host sees who joined at once.
	/// </summary>
	private void ShareProfile()
	{
		Manager.PhotonNetworkManager.LocalPlayer.CustomProperties[ParamKeyLobby.PVPProfile] = Manager.UserProfileManager.PvpProfile;
	}

	private bool InLobby()
	{
		return Lobby != null && Manager.SceneManager.CurrentScene == Scene.Lobby;
	}

	/// <summary>
	/// From the ready page until the match starts (WaitingSetup onwards); the battle reports its
	/// own disconnects, and the lobby view sets the state back to Normal.
	/// </summary>
	private bool SettingUpMatch()
	{
		return StartGameState > StartGameState.Normal;
	}

	/// <summary>
	/// Subscribed before any screen, so it sees each event first.
	/// </summary>
	private void HandleNetworkEvent(PhotonNetworkEvent e, object data)
	{
		switch (e)
		{
		case PhotonNetworkEvent.Disconnected:
			// The lobby goes back online at once, which brings a fresh room list.
			if (InLobby())
			{
				Manager.PhotonNetworkManager.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", PlayerName);
			}
			else if (SettingUpMatch())
			{
				PendingMessage = Localization.instance.Get("txt_PlayerDisconnectLobby");
			}
			break;
		case PhotonNetworkEvent.PlayerDisconnected:
			if (!InLobby() && SettingUpMatch())
			{
				PendingMessage = Localization.instance.Get("txt_OpponentDisconnectLobby");
			}
			break;
		case PhotonNetworkEvent.JoinedRoom:
			roomSerial = 0;
			StartGameState = StartGameState.None;
			ClientStartState = StartGameState.None;
			ClientReady = false;
			// A signed-in guest shows in the room as its client player, so its friends find it.
			if (!Manager.PhotonNetworkManager.IsHost() && Manager.FacebookWrapper.IsSessionValid())
			{
				ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
				properties["ClientPlayer"] = Manager.FacebookWrapper.UserName;
				properties["ClientPlayerID"] = Manager.FacebookWrapper.UserId;
				Manager.PhotonNetworkManager.OpSetCustomPropertiesOfRoom(properties);
			}
			break;
		case PhotonNetworkEvent.PlayerConnected:
			object profile = Manager.PhotonNetworkManager.CurrentRoom.Players[(int)data].CustomProperties[ParamKeyLobby.PVPProfile];
			if (profile != null)
			{
				Manager.UserProfileManager.EnemyProfile = (PVPProfile)profile;
			}
			// A host waiting in the lobby greets the newcomer with its profile.
			if (InLobby())
			{
				Hashtable sendData = new Hashtable();
				sendData.Add(ParamKeyLobby.ReturnBool, false);
				sendData.Add(ParamKeyLobby.PVPProfile, Manager.UserProfileManager.PvpProfile);
				Manager.RequestManager.SendRequestPVPProfile(sendData);
			}
			break;
		case PhotonNetworkEvent.CreateRoomFailed:
			roomSerial++;
			if (createRetry > 0)
			{
				CreateRoom(createRetry - 1);
			}
			else
			{
				JoinFailed();
			}
			break;
		case PhotonNetworkEvent.JoinRandomRoomFailed:
			if (joinRetry > 0)
			{
				CreateRoom(joinRetry - 1);
			}
			else
			{
				JoinFailed();
			}
			break;
		case PhotonNetworkEvent.JoinRoomFailed:
			JoinFailed();
			break;
		}
	}

	private void JoinFailed()
	{
		if (InLobby())
		{
			Lobby.PendingCreateRoom = false;
			Lobby.JoinRandomMatch = false;
			Lobby.JoiningRoomName = string.Empty;
			Lobby.ShowJoinRoomErrorPoup();
		}
	}

	/// <summary>
	/// Subscribed before any screen, so it reads each table before a screen reuses it for its reply.
	/// </summary>
	private void HandleCustomEvent(byte eventCode, Hashtable evData)
	{
		RequestManager requests = Manager.RequestManager;
		ResponseManager responses = Manager.ResponseManager;
		if (requests.CheckCustomRequestCode(CustomRequest.PVPProfile, evData) ||
			responses.CheckCustomResponseCode(CustomResponse.PVPProfile, evData))
		{
			if (evData[ParamKeyLobby.PVPProfile] != null)
			{
				Manager.UserProfileManager.EnemyProfile = (PVPProfile)evData[ParamKeyLobby.PVPProfile];
				ClientReady = true;
			}
		}
		else if (requests.CheckCustomRequestCode(CustomRequest.StartSetup, evData))
		{
			// The host has gone to set up its army: this side sets up too.
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu);
		}
		else if (responses.CheckCustomResponseCode(CustomResponse.StartSetup, evData))
		{
			ClientStartState = StartGameState.WaitingStartGame;
			if (InLobby())
			{
				Lobby.ReceiveClientFinishSetup();
			}
		}
		else if (requests.CheckCustomRequestCode(CustomRequest.StartGameReady, evData) ||
			responses.CheckCustomResponseCode(CustomResponse.StartGameReady, evData))
		{
			StartGameState = StartGameState.NetworkGameStart;
		}
	}
}
