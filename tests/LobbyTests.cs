/*
 * Drives the lobby scene and a second network client to check matchmaking, the ready page
 * handshake, start charges, disconnect warnings, the energy bar, the lobby popup's countdown and
 * the friend list. Open builds the lobby under an inactive UI root and points every lobby
 * reference at one Lobby instance before anything starts. Opp makes the second client with a PVP
 * profile and can have it host a room; Run services it each frame. On temporarily puts another
 * client in the manager's private slot, so the game's own code acts as that device. Got finds the
 * latest event the second client received with a code, and Send raises one and runs a frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class LobbyTests
{
	static Lobby lobby;
	static PhotonNetworkManager opp;
	static PVPProfile oppProfile;
	static List<Hashtable> got;

	/// <summary>
	/// Each helper reads through the manager on every access, so after GameHost.Start it reaches
	/// the fresh instances.
	/// </summary>
	static PhotonNetworkManager Net { get { return Manager.PhotonNetworkManager; } }
	static NetworkEventManager Nem { get { return Manager.NetworkEventManager; } }
	static UserProfileManager Upm { get { return Manager.UserProfileManager; } }
	static T F<T>(object o, string field) { return GameHost.Get<T>(o, field); }
	static string L(string key) { return Localization.instance.Get(key); }
	/// <summary>
	/// The scene the scene manager will load next, read from its private field; tests compare it to
	/// see where a press leads.
	/// </summary>
	static Scene Next { get { return F<Scene>(Manager.SceneManager, "nextScene"); } }

	static void Start()
	{
		GameHost.Start();
		opp = null;
	}

	/// <summary>
	/// Deactivating first takes the object out of Find and child searches at once, because Destroy
	/// only takes effect later in the frame.
	/// </summary>
	static void Drop(Component c) { c.gameObject.SetActive(false); UnityEngine.Object.Destroy(c.gameObject); }

	static T[] Many<T>(Transform parent, int n, params Type[] extra) where T : Component
	{
		// n components named by type and index (UISprite0, UISprite1, …) under the parent, each
		// also given the extra component types.
		return Enumerable.Range(0, n).Select(i => {
			T c = GameHost.Build<T>(typeof(T).Name + i, false, parent);
			foreach (Type t in extra) c.gameObject.AddComponent(t);
			return c;
		}).ToArray();
	}

	static PVPInfo Info(ReadyPage rp, string field, bool player)
	{
		// Replaces the ready page's info panel with a fresh one whose three sprite lists hold 8
		// entries each, marked as the player's or the enemy's.
		Drop(F<PVPInfo>(rp, field));
		PVPInfo info = GameHost.Build<PVPInfo>(field, false, rp.transform);
		GameHost.Set(info, "isPlayer", player);
		foreach (string list in new[] { "armyList", "skillList", "itemList" }) GameHost.Set(info, list, Many<UISprite>(info.transform, 8));
		GameHost.Set(rp, field, info);
		return info;
	}

	// The scene's popup root with the message and lobby popups, and a sound player with named clips.
	static void Common()
	{
		MessagePopup msg = GameHost.Build<MessagePopup>("MessagePopup", true);
		msg.gameObject.AddComponent<UIPanel>();
		LobbyPopup lp = GameHost.Build<LobbyPopup>("LobbyPopup", true);
		lp.gameObject.AddComponent<UIPanel>();
		// The preload order puts the message popup at index 0 and the lobby popup at index 1; the
		// countdown test relies on that index.
		GameHost.Build<PopupRoot>("PopupRoot").preloadPopupList = new PopupController[] { msg, lp };
		GameObject holder = new GameObject("Sound");
		holder.SetActive(false);
		SoundControl sc = GameHost.Build<SoundControl>("SoundControl", false, holder.transform);
		GameHost.Set(sc, "CommonSFXList", new AudioClip[0]);
		// The ready-page sound is looked up by name in the test.
		GameHost.Set(sc, "SFXList", new[] { new AudioClip { name = "Ready" }, new AudioClip { name = "LobbyIntro" } });
		holder.SetActive(true);
	}

	// The Lobby scene as it holds its objects; more adds to it under the same (still inactive) root.
	static void Open(Action<Transform> more = null)
	{
		GameHost.LoadScene("Lobby", () => {
			Common();
			GameObject root = new GameObject("UI Root");
			// Everything below is built while the root is inactive, so no Start runs until the
			// wiring is done.
			root.SetActive(false);
			// The friend list starts first: the lobby's Start may already hide its items.
			FriendList fl = GameHost.Build<FriendList>("FriendList", false, root.transform);
			lobby = GameHost.Build<Lobby>("Lobby", false, root.transform);
			// The lobby's own friend list is dropped and replaced with the one built first.
			Drop(lobby.FriendList);
			lobby.FriendList = fl;
			ReadyPage rp = lobby.ReadyPage;
			LobbyBackButton back = F<LobbyBackButton>(lobby, "backButton");
			LoginFacebookButton fb = F<LoginFacebookButton>(lobby, "facebookLoginButton");
			// The ready page and both buttons each refer to a Lobby of their own; those are
			// dropped, and every reference is set to this lobby.
			Drop(F<Lobby>(rp, "lobby"));
			Drop(F<Lobby>(back, "lobby"));
			Drop(F<Lobby>(fb, "lobby"));
			GameHost.Set(rp, "lobby", lobby);
			GameHost.Set(back, "lobby", lobby);
			GameHost.Set(fb, "lobby", lobby);
			GameHost.Set(F<LobbyBackButton>(rp, "backButton"), "lobby", lobby);
			fb.gameObject.AddComponent<BoxCollider>();
			lobby.StartButton.gameObject.AddComponent<BoxCollider>();
			tk2dSprite bg = F<tk2dSprite>(rp, "readyBg");
			bg.gameObject.AddComponent<Renderer>();
			bg.gameObject.AddComponent<BoxCollider>();
			// Three character sprites per side and two ready sprites, each with a renderer the
			// tests switch on and off.
			GameHost.Set(rp, "playerCharList", Many<tk2dSprite>(rp.transform, 3, typeof(Renderer)));
			GameHost.Set(rp, "enemyCharList", Many<tk2dSprite>(rp.transform, 3, typeof(Renderer)));
			GameHost.Set(rp, "readySprites", Many<tk2dSprite>(rp.transform, 2, typeof(Renderer)));
			Info(rp, "playerInfo", true);
			Info(rp, "enemyInfo", false);
			GameHost.Set(lobby, "panel", Many<UIPanel>(lobby.transform, 2));
			GameObject msg = new GameObject("stateMsgObject");
			msg.transform.parent = lobby.transform;
			GameHost.Set(lobby, "stateMsgObject", msg.transform);
			// The friend-list item template is replaced with a built item, so rows cloned from it
			// carry their labels and join button.
			UnityEngine.Object.Destroy(F<GameObject>(fl, "friendListItemObject"));
			GameHost.Set(fl, "friendListItemObject", GameHost.Build<FriendListItem>("FriendListItem", true).gameObject);
			if (more != null) more(root.transform);
			root.SetActive(true);
		});
	}

	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineHost.RunFrame();
			if (opp != null) opp.Service();
		}
		GameHost.ThrowCaught();
	}

	// Another device's client, in the lobby.
	static PhotonNetworkManager Client()
	{
		PhotonNetworkManager client = new PhotonNetworkManager();
		// Three services move the new client's connection steps along before it is used.
		client.ConnectToMaster("x", "1.0", "opp");
		for (int i = 0; i < 3; i++) client.Service();
		return client;
	}

	static void Opp(string room = null)
	{
		got = new List<Hashtable>();
		opp = Client();
		opp.CustomEventHandler += (code, table) => got.Add(table);
		// The profile sits in the client's player properties, where the lobby reads the opponent's
		// profile once both share a room.
		oppProfile = new PVPProfile(false, false);
		oppProfile.HeroKey = "Hero3";
		oppProfile.PlayerName = "Opp";
		opp.LocalPlayer.CustomProperties[ParamKeyLobby.PVPProfile] = oppProfile;
		if (room != null) Host(room, "Opp");
	}

	// The game's own code runs on another device: its client stands in for this one meanwhile.
	static void On(PhotonNetworkManager client, Action act)
	{
		// The manager's private static client is swapped out and put back after the action runs.
		FieldInfo field = typeof(Manager).GetField("photonNetworkManager", BindingFlags.NonPublic | BindingFlags.Static);
		object own = field.GetValue(null);
		field.SetValue(null, client);
		act();
		field.SetValue(null, own);
	}

	static void SignIn(string id, string name)
	{
		Prime31.FacebookSdk.UserId = id;
		Prime31.FacebookSdk.UserName = name;
	}

	static void Host(string room, string hostName)
	{
		// HostPlayer and HostPlayerID are set from the given name, and AllowJoin is set to true.
		// One service sends the create request.
		ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable();
		props["HostPlayer"] = hostName;
		props["HostPlayerID"] = hostName + "ID";
		props["AllowJoin"] = true;
		opp.OpCreateRoom(room, 2, props);
		opp.Service();
	}

	static Hashtable Got(object code) { return got.LastOrDefault(t => code.Equals(t[RequestManager.KEY_CODE])); }

	static void Send(object code, params object[] kv)
	{
		GameHost.Raise(opp, code, kv);
		Run(1);
	}

	static MessagePopup Popup()
	{
		return GameObject.Find("PopupRoot").GetComponentsInChildren<MessagePopup>().LastOrDefault();
	}

	static string PopupText() { return F<UILabel>(Popup(), "message").text; }

	/// <summary>
	/// One second lets the popup appear before it is answered; ten frames then let the answer take
	/// effect.
	/// </summary>
	static void Answer(PopupResponse r)
	{
		EngineHost.RunSeconds(1f);
		MessagePopup p = Popup();
		if (r == PopupResponse.Confirm) p.ConfirmPressed(); else p.ClosePressed();
		Run(10);
	}

	/// <summary>
	/// activeSelf only, so a shown child of a hidden parent still counts as shown.
	/// </summary>
	static bool Shown(Component c) { return c.gameObject.activeSelf; }

	// Opp waits in its room; the player presses random match while still connecting and joins it.
	static void JoinOppRoom()
	{
		Opp("OppRoom");
		Open();
		Run(1);
		// The click comes before the client has joined. The lobby keeps the random-match flag,
		// joins OppRoom within five frames, shows the ready page and clears the flag.
		GameHost.Click(F<RandomMatchButton>(lobby, "randomMatchButton"));
		Assert.True(lobby.JoinRandomMatch);
		Assert.NotEqual(ClientState.Joined, Net.State);
		Run(5);
		Assert.Equal("OppRoom", Net.CurrentRoom.Name);
		Assert.False(lobby.showLobby);
		Assert.False(lobby.JoinRandomMatch);
	}

	[Fact]
	public void ChallengeHostsARoomTheJoinerOpensTheReadyPageProfilesSwapAndStartChargesTheHost()
	{
		Start();
		// The client stays uninitialized until the lobby opens, and it has joined the lobby three
		// frames later.
		Assert.Equal(ClientState.Uninitialized, Net.State);
		Open();
		Run(3);
		Assert.Equal(ClientState.JoinedLobby, Net.State);
		ChallengeButton challenge = F<ChallengeButton>(lobby, "challengeButton");
		Assert.True(lobby.showLobby && Shown(challenge) && !lobby.StartButton.Visible);
		Assert.False(Shown(F<LobbyBackButton>(lobby.ReadyPage, "backButton")));
		Opp();
		// A challenge creates a room named after the player with this client as host, and the
		// lobby waits with its pending flag set.
		GameHost.Click(challenge);
		Run(2);
		Assert.True(Net.IsHost());
		Assert.Equal(Nem.PlayerName, Net.CurrentRoom.Name);
		Assert.True(lobby.showLobby && lobby.PendingCreateRoom);

		// Once the opponent joins, the ready page shows with the start button. The enemy profile
		// is taken from the opponent's properties, and a profile request carries this player's own
		// profile.
		opp.OpJoinRoom(Nem.PlayerName);
		Run(3);
		Assert.False(lobby.showLobby || lobby.PendingCreateRoom);
		Assert.True(lobby.StartButton.Visible);
		Assert.Same(oppProfile, Upm.EnemyProfile);
		Assert.Same(Upm.PvpProfile, Got(CustomRequest.PVPProfile)[ParamKeyLobby.PVPProfile]);
		AudioSource.Played.Clear();
		// Key 0 carries the answer flag and key 3 the profile. A true answer marks the client
		// ready, plays Ready and shows the opponent's name.
		Send(CustomResponse.PVPProfile, 0, true, 3, oppProfile);
		Assert.True(Nem.ClientReady);
		Assert.Contains("Ready", AudioSource.Played);
		Assert.Equal("Opp", F<UILabel>(lobby.ReadyPage.EnemyInfo, "playerName").text);

		Send(CustomResponse.StartSetup, 0, true);
		Assert.Equal(StartGameState.WaitingStartGame, Nem.ClientStartState);
		// The start press sends SendStartGame. A false answer leaves the points at 90 and the
		// scene unchanged; a true answer charges 30, taking 90 to 60, and sets PlayGame.
		lobby.StartButton.OnPress(true);
		Run(1);
		Assert.NotNull(Got(CustomRequest.SendStartGame));
		Send(CustomResponse.StartGame, 0, false);
		Assert.Equal(90f, Upm.PvpPoint);
		Assert.NotEqual(Scene.PlayGame, Next);
		Send(CustomResponse.StartGame, 0, true);
		Assert.Equal(60f, Upm.PvpPoint);
		Assert.Equal(Scene.PlayGame, Next);
	}

	[Fact]
	public void RandomMatchJoinsOnTheRoomListAnswersTheHostAndPaysOnTheHostsStartRequest()
	{
		Start();
		JoinOppRoom();
		Assert.False(lobby.StartButton.Visible);
		// A request with no flag is answered false. With the flag false and a profile, the reply
		// is true and carries this player's profile, and the host counts as in the lobby.
		Send(CustomRequest.PVPProfile);
		Assert.False((bool)Got(CustomResponse.PVPProfile)[0]);
		Send(CustomRequest.PVPProfile, 0, false, 3, oppProfile);
		Hashtable reply = Got(CustomResponse.PVPProfile);
		Assert.True((bool)reply[0]);
		Assert.Same(Upm.PvpProfile, reply[3]);
		Assert.Same(oppProfile, Upm.EnemyProfile);
		Assert.True(Nem.HostInLobby);
		// The host is known, so no computer opponent replaces it.
		Run(610);
		Assert.Equal(GamePlayMode.PVP, Upm.GetSelectedProfile().GameMode);

		// Back from setting up the army while the match lives: the profile and setup answer go again.
		GameHost.LoadScene("SelectMenu");
		// After leaving for the army setup, the waiting state survives. Reopening the lobby sends
		// the profile request and a true StartSetup answer again, and it returns straight to the
		// ready page.
		Assert.Equal(StartGameState.WaitingStartGame, Nem.StartGameState);
		got.Clear();
		Open();
		Run(1);
		Assert.Same(Upm.PvpProfile, Got(CustomRequest.PVPProfile)[3]);
		Assert.True((bool)Got(CustomResponse.StartSetup)[0]);
		Assert.False(lobby.showLobby);

		// A start request without the flag is refused and costs nothing; with the flag present, it
		// is accepted and charges 30.
		Send(CustomRequest.SendStartGame);
		Assert.False((bool)Got(CustomResponse.StartGame)[0]);
		Assert.Equal(90f, Upm.PvpPoint);
		Send(CustomRequest.SendStartGame, 0, false);
		Assert.True((bool)Got(CustomResponse.StartGame)[0]);
		Assert.Equal(60f, Upm.PvpPoint);
		Assert.Equal(Scene.PlayGame, Next);
	}

	[Fact]
	public void FailedConnectionWarnsOnceAndATakenOrMissingRoomRetriesOrShowsTheJoinFailure()
	{
		Start();
		// With the server unreachable, the network error appears once, even after a second connect
		// attempt. Closing it leaves the scene on Lobby.
		GameServerStandIn.Reachable = false;
		Open();
		Run(2);
		Assert.Equal(L("txt_NetworkErrorMsg"), PopupText());
		Net.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", Nem.PlayerName);
		Run(2);
		Assert.Single(GameObject.Find("PopupRoot").GetComponentsInChildren<MessagePopup>());
		Answer(PopupResponse.Close);
		Assert.Equal(Scene.Lobby, Manager.SceneManager.CurrentScene);

		GameServerStandIn.Reachable = true;
		// The second client takes the room named after this player, so this player's later
		// challenge gets the name followed by " 1".
		Opp(Nem.PlayerName);
		Open();
		Run(3);
		Assert.Equal(ClientState.JoinedLobby, Net.State);
		JoinButton join = GameHost.Build<JoinButton>("Join");
		join.SetupButton(lobby, "Gone");
		// Joining a room that does not exist shows the join failure and clears the joining name,
		// and confirming keeps the lobby connection.
		GameHost.Click(join);
		Run(2);
		Assert.Equal(L("txt_JoinFailMsg"), PopupText());
		Assert.Equal("", lobby.JoiningRoomName);
		Answer(PopupResponse.Confirm);
		Assert.Equal(ClientState.JoinedLobby, Net.State);

		GameHost.Click(F<ChallengeButton>(lobby, "challengeButton"));
		Run(3);
		Assert.Equal(Nem.PlayerName + " 1", Net.CurrentRoom.Name);
		// A disconnect while in a room, with the server unreachable, warns, and confirming heads
		// to the map selection.
		GameServerStandIn.Reachable = false;
		Net.Disconnect();
		Run(3);
		Answer(PopupResponse.Confirm);
		Assert.Equal(Scene.MapSelection, Next);
	}

	[Fact]
	public void OpponentLeavingOrADisconnectOnTheReadyPageWarnsAndGoesBackToTheLobby()
	{
		Start();
		JoinOppRoom();
		// When the opponent leaves, the ready flag is cleared, the lobby shows again with its
		// warning and the client returns to the lobby.
		Nem.ClientReady = true;
		opp.LeaveRoom();
		Run(4);
		Assert.Equal(L("txt_OpponentDisconnectLobby"), PopupText());
		Assert.True(lobby.showLobby);
		Assert.False(Nem.ClientReady);
		Assert.Equal(ClientState.JoinedLobby, Net.State);
		Answer(PopupResponse.Confirm);

		Host("OppRoom", "Opp");
		GameHost.Click(F<RandomMatchButton>(lobby, "randomMatchButton"));
		Run(3);
		Assert.False(lobby.showLobby);
		// Dropping this client's own connection gives the player-disconnect warning instead, and
		// it is back in the lobby within three frames.
		GameServerStandIn.Drop(Net);
		Run(1);
		Assert.Equal(L("txt_PlayerDisconnectLobby"), PopupText());
		Assert.True(lobby.showLobby);
		Run(3);
		Assert.Equal(ClientState.JoinedLobby, Net.State);

		// Away setting up the army, the opponent leaving or a disconnect is told back in the lobby.
		GameHost.Click(F<RandomMatchButton>(lobby, "randomMatchButton"));
		Run(3);
		// While the army setup scene is open, the warning is held and shown on the next lobby
		// open.
		GameHost.LoadScene("SelectMenu");
		opp.LeaveRoom();
		Run(3);
		Open();
		Run(1);
		Assert.Equal(L("txt_OpponentDisconnectLobby"), PopupText());
		Answer(PopupResponse.Confirm);
		Host("OppRoom", "Opp");
		GameHost.Click(F<RandomMatchButton>(lobby, "randomMatchButton"));
		Run(3);
		GameHost.LoadScene("SelectMenu");
		GameServerStandIn.Drop(Net);
		Run(1);
		Open();
		Run(1);
		Assert.Equal(L("txt_PlayerDisconnectLobby"), PopupText());
		// Out of a match, nothing is kept for the lobby.
		Answer(PopupResponse.Confirm);
		Run(3);
		// After a disconnect outside any match, the client stays disconnected and no message is
		// held.
		GameHost.LoadScene("SelectMenu");
		GameServerStandIn.Drop(Net);
		Run(1);
		Assert.Equal(ClientState.Disconnected, Net.State);
		Assert.Null(Nem.PendingMessage);
	}

	[Fact]
	public void ReadyPageShowsBothHeroesWaitsCountsDownAndBringsTheComputerAfterSixtySeconds()
	{
		Start();
		JoinOppRoom();
		ReadyPage rp = lobby.ReadyPage;
		tk2dSprite[] mine = F<tk2dSprite[]>(rp, "playerCharList"), theirs = F<tk2dSprite[]>(rp, "enemyCharList");
		// Only the first hero sprite shows on each side. The opponent's stays black with the
		// waiting text on until a profile is known.
		Assert.True(mine[0].GetComponent<Renderer>().enabled && theirs[0].GetComponent<Renderer>().enabled);
		Assert.False(mine[1].GetComponent<Renderer>().enabled || theirs[2].GetComponent<Renderer>().enabled);
		Assert.Equal(Color.black, theirs[0].color);
		Assert.True(F<UILabel>(rp, "waitingText").enabled);
		Assert.False(Shown(rp.EnemyInfo));
		PVPInfo me = rp.PlayerInfo;
		Assert.Equal(Upm.PvpProfile.PlayerName, F<UILabel>(me, "playerName").text);
		Assert.Equal(F<string[]>(me, "KEY_IMAGE_HERO")[0], F<UISprite>(me, "heroIcon").spriteName);
		UISprite[] army = F<UISprite[]>(me, "armyList");
		// The first army slot shows the icon configured for G02, and the third is disabled.
		Assert.Equal(Manager.ArmyUnitConfig.GetDefinitionByInternalKey("G02").AttributeMap["icon"], army[0].spriteName);
		Assert.False(army[2].enabled);
		Assert.Equal("0", F<UILabel>(me, "winRecord").text);
		UILabel count = F<UILabel>(rp, "countDownMessage");
		// 150 frames bring the countdown to 45 and the mode stays PvP. 455 more switch to fake PvP
		// with a computer profile, show the enemy panel and the start button, and light that
		// hero's sprite in white.
		Run(150);
		Assert.Equal("45", count.text);
		Assert.Equal(GamePlayMode.PVP, Upm.GetSelectedProfile().GameMode);
		Run(455);
		Assert.Equal(GamePlayMode.FakePVP, Upm.GetSelectedProfile().GameMode);
		Assert.NotSame(oppProfile, Upm.EnemyProfile);
		Assert.False(F<UILabel>(rp, "waitingText").enabled);
		Assert.True(Shown(rp.EnemyInfo) && lobby.StartButton.Visible);
		// The sprite index comes from the hero key's digits: "Hero3".Substring(4) is "3", giving
		// index 2.
		int enemy = int.Parse(Upm.EnemyProfile.HeroKey.Substring(4)) - 1;
		Assert.Equal(Color.white, theirs[enemy].color);
		Assert.True(theirs[enemy].GetComponent<Renderer>().enabled);
		Assert.Equal(Upm.EnemyProfile.PlayerName, F<UILabel>(rp.EnemyInfo, "playerName").text);

		// Back from setting up the army, the start button shows and a press loads the battle.
		lobby.StartButton.OnPress(true);
		Assert.Equal(Scene.SelectionMenu, Next);
		GameHost.LoadScene("SelectMenu");
		Open();
		Run(1);
		Assert.True(lobby.StartButton.Visible);
		lobby.StartButton.OnPress(true);
		Assert.Equal(Scene.PlayGame, Next);
	}

	[Fact]
	public void StartLabelFollowsTheHandshakeAndAPressGoesWhereTheModeLeads()
	{
		Start();
		Open();
		Run(3);
		// Too few points: each match button shows the popup and starts nothing.
		Upm.PvpPoint = 29f;
		JoinButton join = GameHost.Build<JoinButton>("Join");
		join.SetupButton(lobby, "Room");
		foreach (Component button in new Component[] { F<ChallengeButton>(lobby, "challengeButton"), F<RandomMatchButton>(lobby, "randomMatchButton"), join })
		{
			GameHost.Click(button);
			Assert.False(lobby.PendingCreateRoom || lobby.JoinRandomMatch || lobby.JoiningRoomName != "");
			Assert.Equal(string.Format(L("txt_EnergyNotEnough"), L("txt_Hero01Name"), L("txt_EPPotion")), PopupText());
			Answer(PopupResponse.Confirm);
		}
		Upm.PvpPoint = 90f;
		StartButton start = lobby.StartButton;
		UILabel label = F<UILabel>(start, "labelText");
		// With the host awaiting setup the label reads OK; with the client awaiting start it reads
		// Start. When neither waits, the button hides.
		Nem.StartGameState = StartGameState.WaitingSetup;
		start.SetupButton(lobby);
		Assert.Equal(L("txt_OK"), label.text);
		Nem.StartGameState = StartGameState.Normal;
		Nem.ClientStartState = StartGameState.WaitingStartGame;
		start.SetupButton(lobby);
		Assert.Equal(L("txt_Start"), label.text);
		start.Visible = true;
		Nem.ClientStartState = StartGameState.Normal;
		start.SetupButton(lobby);
		Assert.False(start.Visible);

		SceneManagerGD sm = Manager.SceneManager;
		UserProfile p = Upm.GetSelectedProfile();
		// Fake PvP goes to the army setup, unless the client awaits the start; then the press
		// loads the battle and charges 30.
		p.GameMode = GamePlayMode.FakePVP;
		start.OnPress(true);
		Assert.Equal(Scene.SelectionMenu, Next);
		Nem.ClientStartState = StartGameState.WaitingStartGame;
		start.OnPress(true);
		Assert.Equal(Scene.PlayGame, Next);
		Assert.Equal(60f, Upm.PvpPoint);
		// Loading is set as a marker, so an unchanged next scene shows that the press did nothing.
		GameHost.Set(sm, "nextScene", Scene.Loading);
		p.GameMode = GamePlayMode.PVP;
		Nem.ClientStartState = StartGameState.Normal;
		start.OnPress(true);
		Assert.Equal(Scene.Loading, Next);
		Nem.ClientReady = true;
		// When the client is ready, a 400 round trip shows the slow-network popup instead of
		// moving on, and a 50 round trip goes to the army setup.
		GameServerStandIn.RoundTripTime = 400;
		start.OnPress(true);
		Assert.Equal(Scene.Loading, Next);
		Assert.Equal(L("txt_NetworkSlowMsg"), PopupText());
		GameServerStandIn.RoundTripTime = 50;
		start.OnPress(true);
		Assert.Equal(Scene.SelectionMenu, Next);
		GameHost.Click(F<LobbyUpgradeButton>(lobby, "lobbyUpgradeButton"));
		Assert.Equal(Scene.UpgradeMenu, Next);
	}

	[Fact]
	public void BackLeavesTheRoomThenTheLobbyToWaitInARoomWhereTheAlertPulsesAndTheLobbyButtonChecks()
	{
		Start();
		Opp();
		Open();
		Run(3);
		GameHost.Click(F<ChallengeButton>(lobby, "challengeButton"));
		opp.OpJoinRoom(Nem.PlayerName);
		Run(4);
		Assert.False(lobby.showLobby);
		// Back on the ready page leaves the room for the lobby and resets the start state.
		GameHost.Click(F<LobbyBackButton>(lobby.ReadyPage, "backButton"));
		Run(3);
		Assert.True(lobby.showLobby);
		Assert.Equal(ClientState.JoinedLobby, Net.State);
		Assert.Equal(StartGameState.Normal, Nem.StartGameState);
		opp.LeaveRoom();
		Run(3);

		PVPAlert alert = null;
		LobbyButton lobbyButton = null;
		// The hook builds the map scene's alert and lobby button when "Map" loads.
		Manager.SceneManager.forceLoading = false;
		EngineHost.SceneLoaded = n => {
			if (n != "Map") return;
			Common();
			GameObject sheet = new GameObject("Sheet");
			new GameObject("Posts").transform.parent = sheet.transform;
			alert = GameHost.Build<PVPAlert>("PVPAlert", false, sheet.transform);
			alert.gameObject.AddComponent<BoxCollider>();
			lobbyButton = GameHost.Build<LobbyButton>("LobbyButton");
		};
		// Back from the lobby goes to the map, where this client waits as host in a room named
		// after the player.
		GameHost.Click(F<LobbyBackButton>(lobby, "backButton"));
		Run(3);
		Assert.Equal(Scene.MapSelection, Manager.SceneManager.CurrentScene);
		Assert.True(Net.IsHost());
		Assert.Equal(Nem.PlayerName, Net.CurrentRoom.Name);
		Assert.False(Shown(alert));
		// The scene turns the alert on (nothing in the scripts does).
		alert.enabled = true;
		alert.gameObject.SetActive(true);
		UISprite sprite = F<UISprite>(alert, "pvpAlertSprite");
		// Once someone joins, the alert's sprite and collider turn on and its alpha pulses: under
		// 0.5, above 0.9 five frames later, then below 0.35 ten frames after that.
		opp.OpJoinRoom(Nem.PlayerName);
		Run(6);
		Assert.True(sprite.enabled && alert.GetComponent<Collider>().enabled);
		float a1 = sprite.color.a;
		Run(5);
		Assert.True(a1 < 0.5f && sprite.color.a > 0.9f, a1 + " " + sprite.color.a);
		Run(10);
		Assert.True(sprite.color.a < 0.35f);

		// With no internet the lobby button asks to join the battle, and with a 400 round trip it
		// warns of a slow network. Otherwise it loads the lobby.
		Application.internetReachability = NetworkReachability.NotReachable;
		lobbyButton.gameObject.SetActive(true);
		GameHost.Click(lobbyButton);
		Assert.Equal(L("txt_JoinBattle"), PopupText());
		Answer(PopupResponse.Confirm);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		GameServerStandIn.RoundTripTime = 400;
		GameHost.Click(lobbyButton);
		Assert.Equal(L("txt_NetworkSlowMsg"), PopupText());
		Answer(PopupResponse.Confirm);
		GameServerStandIn.RoundTripTime = 50;
		GameHost.Click(lobbyButton);
		Run(1);
		Assert.Equal(Scene.Lobby, Manager.SceneManager.CurrentScene);
	}

	[Fact]
	public void LobbyPopupCountsDownAndAnswersTimesupOnlyWhenTimeRunsOut()
	{
		Start();
		GameHost.LoadScene("Map", Common);
		List<PopupResponse> answers = new List<PopupResponse>();
		Definition def = new Definition("5");
		// The count starts at 3 and reads 2 after two seconds. Once time runs out it answers
		// Timesup and the popup is destroyed.
		def.AttributeMap["CountDownSecond"] = "3";
		def.AttributeMap["OKButtonLabel"] = "OK";
		PopupController p = Manager.PopupManager.ShowPopup(answers.Add, def);
		UILabel count = F<UILabel>(p, "countDownMessage");
		Assert.Equal("3", count.text);
		EngineHost.RunSeconds(2f);
		Assert.Equal("2", count.text);
		Assert.Empty(answers);
		EngineHost.RunSeconds(4f);
		Assert.Equal(new[] { PopupResponse.Timesup }, answers);
		Assert.False(p);
		// Confirming before the count ends gives Confirm only; no Timesup follows.
		p = Manager.PopupManager.ShowPopup(answers.Add, def);
		EngineHost.RunSeconds(1f);
		p.ConfirmPressed();
		EngineHost.RunSeconds(5f);
		Assert.Equal(new[] { PopupResponse.Timesup, PopupResponse.Confirm }, answers);
		// Without a hide animation the popup hides at once and still answers Timesup.
		GameHost.Set(UnityEngine.Object.FindObjectOfType<PopupRoot>().preloadPopupList[1], "animationObject", null);
		Manager.PopupManager.ShowPopup(answers.Add, def);
		EngineHost.RunSeconds(4f);
		Assert.Equal(PopupResponse.Timesup, answers.Last());
		GameHost.ThrowCaught();
	}

	[Fact]
	public void EnergyBarFillsOutOfNinetyWithTheRefillCountdownAndThePotionAddsPoints()
	{
		Start();
		EnergyBar bar = null;
		UseEnergyItem potion = null;
		Open(root => {
			bar = GameHost.Build<EnergyBar>("EnergyBar", false, root);
			potion = GameHost.Build<UseEnergyItem>("UseEnergyItem", false, root);
		});
		Run(1);
		UILabel time = F<UILabel>(bar, "timeText");
		UIFilledSprite fill = F<UIFilledSprite>(bar, "energySprite");
		// At the full 90 points the fill is 1, the time text is blank and the potion arrow stays
		// hidden, even with one potion in stock.
		Assert.Equal(" ", time.text);
		Assert.Equal(1f, fill.fillAmount);
		UISprite arrow = F<UISprite>(potion, "arrow");
		Assert.False(Shown(arrow));
		UserProfile p = Upm.GetSelectedProfile();
		p.BeforeGameItemQty[UseEnergyItem.KEY_ENERGY] = 1;
		Run(1);
		Assert.False(Shown(arrow));
		// At 45 points the fill is 45 / 90 = 0.5 and the refill countdown starts at 2:00. 1150
		// more frames refill one point, giving 46 / 90.
		Upm.PvpPoint = 45f;
		Run(1);
		Assert.Equal(0.5f, fill.fillAmount);
		Assert.Equal("2:00", time.text);
		Assert.True(Shown(arrow) && potion.Visible && F<UISprite>(potion, "backgoundImage").enabled);
		Run(55);
		Assert.Equal("1:55", time.text);
		Run(1150);
		Assert.Equal(46f / 90f, fill.fillAmount, 4);

		// The lobby popup shows the stock as "x 1". Confirming adds 30 points (46 to 76), spends
		// the potion, hides the arrow and saves the stock, which still reads 0 after a reload.
		GameHost.Click(potion);
		EngineHost.RunSeconds(1f);
		LobbyPopup popup = (LobbyPopup)Manager.PopupManager.GetPopupByType(PopupType.Lobby);
		Assert.Equal("x 1", F<UILabel>(popup, "iconMessage").text);
		popup.ConfirmPressed();
		Run(1);
		Assert.Equal(76f, Upm.PvpPoint);
		Assert.Equal(0, p.BeforeGameItemQty[UseEnergyItem.KEY_ENERGY]);
		Assert.False(Shown(arrow) || potion.Visible);
		EngineHost.ReloadPlayerPrefs();
		p.ReloadUserProfile();
		Assert.Equal(0, p.BeforeGameItemQty[UseEnergyItem.KEY_ENERGY]);
	}

	[Fact]
	public void FriendsInRoomsBecomeItemsThatFollowTheRoomListAndHideOnAJoin()
	{
		Start();
		// The friends reply lists Ann with id 1 and Bob with id 2.
		Prime31.FacebookSdk.AcceptNextLogin = true;
		Manager.FacebookWrapper.LoginWithRequestedPermissions(new string[0]);
		Prime31.FacebookSdk.FriendsReply = "{\"data\":[{\"id\":\"1\",\"name\":\"Ann\",\"picture\":{\"data\":{\"url\":\"\"}}},"
			+ "{\"id\":\"2\",\"name\":\"Bob\",\"picture\":{\"data\":{\"url\":\"\"}}}]}";
		// Ann's device makes its room with the game's own CreateRoom; this one is Bob's.
		Opp();
		SignIn("1", "Ann");
		On(opp, () => Nem.CreateRoom());
		SignIn("2", "Bob");
		Open();
		Run(8);
		Assert.Equal(ClientState.JoinedLobby, Net.State);
		FriendList fl = lobby.FriendList;
		string room = Nem.PlayerName;
		// Ann's room shows as one item keyed by room name plus "HostPlayer", with her name and a
		// visible join button.
		Assert.Equal(new[] { room + "HostPlayer" }, fl.PlayerList.Keys);
		FriendListItem item = fl.PlayerList[room + "HostPlayer"];
		Assert.Equal("Ann", F<UILabel>(item, "playerName").text);
		JoinButton join = F<JoinButton>(item, "button");
		Assert.True(Shown(join));
		// Joining sets the joining name, enters her room, hides the item and shows the ready page.
		GameHost.Click(join);
		Assert.Equal(room, lobby.JoiningRoomName);
		Run(3);
		Assert.Equal(room, Net.CurrentRoom.Name);
		Assert.False(Shown(item));
		Assert.False(lobby.showLobby);

		// Another friend's lobby lists Bob as Ann's guest; once both have left, the items go.
		On(Client(), fl.UpdateRoomList);
		Assert.Equal("Bob", F<UILabel>(fl.PlayerList[room + "ClientPlayer"], "playerName").text);
		opp.LeaveRoom();
		Run(5);
		Assert.Empty(fl.PlayerList);
		Assert.False(item);
	}
}
