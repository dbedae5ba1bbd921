/*
 * Drives the in-game scene through the engine host to check how a level starts, pauses, ends,
 * revives fallen units and drops items in PvE, fake PvP and networked PvP. Open builds every
 * object the level manager reads while that manager's object is still inactive, then adds the hero
 * and both portals. Run advances frames, services the second network client whenever Match has
 * made one, and rethrows what the host caught. The static fields hold the current scene's objects
 * and each Open replaces them. The PvP tests call Match before Open so the room already exists
 * when the level starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection run one after another, which these static fields and the single
/// engine host depend on.
/// </summary>
[Collection("engine")]
public class InGameTests
{
	/// <summary>
	/// Assigned by Open and read by every test and helper; a later Open overwrites them, so
	/// references kept from an earlier scene point at old objects.
	/// </summary>
	static LevelManager lm;
	static UnitManager um;
	static PlayMakerFSM fsm;
	static GameTimer timer;
	static Hero hero;
	/// <summary>
	/// The second client. Run services it each frame when it is not null, so tests without a match
	/// clear it before opening a scene.
	/// </summary>
	static PhotonNetworkManager opp;
	/// <summary>
	/// Every custom event table the second client receives, in arrival order.
	/// </summary>
	static List<Hashtable> got;
	/// <summary>
	/// The only event the FSM receives when a game ends; the tests compare its sent events with a
	/// one-item array of this value.
	/// </summary>
	const string END = "GameCore/GAME_END";

	/// <summary>
	/// Read through the manager on each access, so it follows whichever profile is selected at that
	/// moment.
	/// </summary>
	static UserProfile P { get { return Manager.UserProfileManager.GetSelectedProfile(); } }
	static PhotonNetworkManager Net { get { return Manager.PhotonNetworkManager; } }
	/// <summary>
	/// Looks on the level manager's object, so it is only valid after Open.
	/// </summary>
	static T C<T>() where T : Component { return lm.GetComponent<T>(); }
	static string L(string key) { return Localization.instance.Get(key); }
	/// <summary>
	/// Only the name is set; the tests check played sounds by these names in AudioSource.Played.
	/// </summary>
	static AudioClip Clip(string n) { return new AudioClip { name = n }; }

	static void Prefab<T>(string name) where T : Component
	{
		// Registers the built object under "Prefabs/" plus the name, the path a resource load for
		// that prefab uses.
		EngineHost.RegisterResource("Prefabs/" + name, GameHost.Build<T>(name, true).gameObject);
	}

	static T Unit<T>(string key, UnitOwner owner) where T : Character
	{
		// AddComponent on an inactive object defers Awake and OnEnable until SetActive(true), so
		// the character's setup already sees its key and owner.
		GameObject go = new GameObject(key);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		c.unitKey = key;
		c.unitOwner = owner;
		go.SetActive(true);
		return c;
	}

	// The InGame scene: popups, sounds, stage, timer, the level manager object; then the hero and both portals.
	static void Open(GamePlayMode mode, Action<GameObject> before = null, bool popupTween = false)
	{
		// Set before loading so the scene's objects read the mode when they start.
		P.GameMode = mode;
		GameHost.LoadScene("InGame", () => {
			MessagePopup msg = GameHost.Build<MessagePopup>("MessagePopup", true);
			msg.gameObject.AddComponent<UIPanel>();
			// Unless the test asks for tweening, the popup's animation object is cleared, so it
			// shows and hides without an animation.
			if (!popupTween) GameHost.Set(msg, "animationObject", null);
			GameHost.Build<PopupRoot>("PopupRoot").preloadPopupList = new PopupController[] { msg };
			GameObject holder = new GameObject("Sound");
			// Kept inactive until both clip lists are set, so the sound control wakes with its
			// clips in place.
			holder.SetActive(false);
			SoundControl sc = GameHost.Build<SoundControl>("SoundControl", false, holder.transform);
			GameHost.Set(sc, "CommonSFXList", new[] { Clip("Unlock"), Clip("Message"), Clip("Warning") });
			GameHost.Set(sc, "SFXList", new[] { Clip("Showtime"), Clip("Lose") });
			holder.SetActive(true);
			// Each background collider is 28 wide with its centre at x = 14, so it spans x from 0
			// to 28.
			foreach (string bg in new[] { "StageBG", "StageBGPVP" })
			{
				BoxCollider box = new GameObject(bg).AddComponent<BoxCollider>();
				box.size = new Vector3(28f, 10f, 0f);
				box.center = new Vector3(14f, 0f, 0f);
			}
			Prefab<Transform>("BG/Stage1");
			Prefab<Coins>("Item/Coins");
			Prefab<Gems>("Item/Gems");
			Prefab<MP>("Item/MP");
			Prefab<SuperArmorPotion>("Item/CI06");
			timer = new GameObject("Timer").AddComponent<GameTimer>();
			GameObject go = new GameObject("LevelManager");
			// The level manager's object stays inactive until all seven components exist and the
			// optional callback has run. A test can therefore change a component, as the tutorial
			// test does with tutorialMode, before any of them wakes.
			go.SetActive(false);
			lm = go.AddComponent<LevelManager>();
			foreach (Type t in new[] { typeof(MPGenerator), typeof(PlayMakerFSM), typeof(UnitManager), typeof(ItemManager),
				typeof(DropItemsManager), typeof(ReviveManager), typeof(EnvManager) }) go.AddComponent(t);
			um = C<UnitManager>();
			fsm = C<PlayMakerFSM>();
			um.waveResolver = new GameObject("WaveResolver");
			if (before != null) before(go);
			go.SetActive(true);
		});
		// The hero's key comes from the selected profile, so saved per-hero data is keyed the same
		// way.
		hero = Unit<Hero>(P.HeroKey, UnitOwner.Player);
		um.homePortal = Unit<Character>("Portal", UnitOwner.Player);
		um.enemyPortal = Unit<Character>("Portal", UnitOwner.Enemy);
		// One frame so the Start methods of the new objects run before the test acts.
		Run(1);
	}

	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineHost.RunFrame();
			if (opp != null) opp.Service();
		}
		// Exceptions caught by the host during the frames surface here, after the loop.
		GameHost.ThrowCaught();
	}

	static void Kill(params Character[] units)
	{
		// One frame first so units made just before have started; 1000 damage is far above the 100
		// Hp the tests' units show. The following 30 frames give deaths and drops time to play
		// out.
		Run(1);
		foreach (Character c in units) c.TakeDamage(1000f);
		Run(30);
	}

	// An enemy with its drop table: triples of key, prob, quantity ("" for a limited item).
	static Character Foe(params string[] t)
	{
		// Triples are read from index 0, 3, 6 and so on. Foe("Coins", "1", "20") gives
		// BasicItemDict["Coins"] = {prob "1", quantity "20"}. Foe("CI06_SuperArmorPotion", "1",
		// "") gives ItemList["CI06_SuperArmorPotion"] = 1. With no arguments the foe drops
		// nothing.
		Character c = Unit<Character>("X", UnitOwner.Enemy);
		for (int i = 0; i < t.Length; i += 3)
		{
			// float.Parse follows the current culture; the probabilities passed are whole numbers,
			// which read the same under the de-DE culture a later test sets.
			if (t[i + 2] == "") c.ItemList[t[i]] = float.Parse(t[i + 1]);
			else c.BasicItemDict[t[i]] = new Dictionary<string, string> { { "prob", t[i + 1] }, { "quantity", t[i + 2] } };
		}
		return c;
	}

	static MessagePopup Popup()
	{
		// GetComponentsInChildren skips inactive objects, so this is the newest active message
		// popup, or null when none is showing.
		return GameObject.Find("PopupRoot").GetComponentsInChildren<MessagePopup>().LastOrDefault();
	}

	// The game's client and a second one in a room; the game's client hosts it or joins it.
	static void Match(bool host)
	{
		// The event handler is attached before connecting so no table is missed. Three frames let
		// both clients reach the lobby. The maker creates room "R" for two players, and the joiner
		// enters it a frame later. The last assert checks that the host role went where the test
		// asked.
		got = new List<Hashtable>();
		opp = new PhotonNetworkManager();
		opp.CustomEventHandler += (code, table) => got.Add(table);
		opp.ConnectToMaster("x", "1.0", "opp");
		Net.ConnectToMaster("x", "1.0", "me");
		Run(3);
		PhotonNetworkManager maker = host ? Net : opp, joiner = host ? opp : Net;
		maker.OpCreateRoom("R", 2, new ExitGames.Client.Photon.Hashtable());
		Run(1);
		joiner.OpJoinRoom("R");
		Run(2);
		Assert.Equal(host, Net.IsHost());
	}

	/// <summary>
	/// Equals compares boxed codes by value, so an enum code matches the table's entry; null when
	/// no such event arrived.
	/// </summary>
	static Hashtable Got(object code) { return got.LastOrDefault(t => code.Equals(t[RequestManager.KEY_CODE])); }

	static void Send(object code, params object[] kv)
	{
		// Raises the event from the second client with alternating keys and values; the frame
		// after it delivers the event.
		GameHost.Raise(opp, code, kv);
		Run(1);
	}

	[Fact]
	public void PveEndsWhenASideFallsAndSignalsTheGameCoreAfterTheWait()
	{
		GameHost.Start();
		// Cleared so Run does not service a client left over from an earlier test.
		opp = null;
		Open(GamePlayMode.PVE);
		Character grunt = Foe();
		HeroControlButton left = new GameObject("Left").AddComponent<HeroControlButton>();
		Run(1);
		// Entering the control action with the hero as FSM owner binds the buttons. Holding Left
		// for 10 frames moves the hero to x = -2, and after the release five frames leave it
		// there.
		new HeroControl { Fsm = new Fsm { Owner = hero.gameObject } }.OnEnter();
		left.SendMessage("OnPress", true);
		Run(10);
		Assert.Equal(-2f, hero.transform.position.x, 2);
		left.SendMessage("OnPress", false);
		Run(5);
		Assert.Equal(-2f, hero.transform.position.x, 2);

		// A transponder forwards a press and a release to its delegates, or the chosen one as a message.
		ButtonTransponder pause = new GameObject("Pause").AddComponent<ButtonTransponder>();
		List<string> heard = new List<string>();
		pause.onPressButton = () => heard.Add("press");
		pause.onRelessButton = () => heard.Add("release");
		pause.SendMessage("OnPress", true);
		pause.SendMessage("OnPress", false);
		Assert.Equal(new[] { "press", "release" }, heard);
		pause.mode = ButtonTransponder.ButtonMode.byMessage;
		pause.trigger = ButtonTransponder.ButtonAction.onPress;
		pause.msgReceiver = lm.gameObject;
		pause.msgCall = "PauseInGame";
		// With the trigger set to press, a release sends nothing; a press calls PauseInGame on the
		// level manager, which stops time and the game timer until it is called again.
		pause.SendMessage("OnPress", false);
		Assert.False(lm.isGamePaused());
		pause.SendMessage("OnPress", true);
		Assert.True(lm.isGamePaused());
		Assert.Equal(0f, Time.timeScale);
		float t = timer.EllapsedTime;
		Run(5);
		Assert.Equal(t, timer.EllapsedTime);
		lm.PauseInGame();
		Assert.Equal(1f, Time.timeScale);
		Run(1);
		Assert.True(timer.EllapsedTime > t);

		// The enemy portal falling wins the game. The FSM is not told at once: END arrives only
		// within the next 11 frames, and the MP generator stops.
		um.enemyPortal.TakeDamage(1000f);
		Run(20);
		Assert.Equal(PlayerWinLose.Win, lm.PlayerWinLose);
		Assert.Contains("Showtime", AudioSource.Played);
		Assert.Equal(PlayerWinLose.Win, hero.winLose);
		Assert.Equal(PlayerWinLose.Lose, grunt.winLose);
		Assert.False(um.waveResolver.activeSelf);
		Assert.Empty(fsm.SentEvents);
		Run(11);
		Assert.Equal(new[] { END }, fsm.SentEvents);
		Assert.False(C<MPGenerator>().TriggerTimer);
		t = timer.EllapsedTime;
		// After the end, damage no longer lands and the timer stays frozen, so the grunt keeps its
		// 100 Hp.
		grunt.TakeDamage(1000f);
		Run(2);
		Assert.Equal(t, timer.EllapsedTime);
		Assert.Equal(100f, grunt.Hp);

		// No gems to revive: the hero falls, the game is lost and ends after 1.5 s.
		Open(GamePlayMode.PVE);
		hero.TakeDamage(1000f);
		Run(1);
		Assert.Null(Popup());
		Assert.Equal(PlayerWinLose.Lose, lm.PlayerWinLose);
		Assert.Contains("Lose", AudioSource.Played);
		// END is still unsent after 13 frames and sent by frame 16.
		Run(12);
		Assert.Empty(fsm.SentEvents);
		Run(3);
		Assert.Equal(new[] { END }, fsm.SentEvents);

		Open(GamePlayMode.PVE);
		timer.TimeLimit = 60f;
		// A draw ends the game with the elapsed time set to the limit, here 60.
		lm.ProcessGameEnd(PlayerWinLose.Draw);
		Assert.Equal(PlayerWinLose.Draw, hero.winLose);
		Assert.Equal(60f, timer.EllapsedTime);
	}

	[Fact]
	public void FakePvpStartsAfterTheHandshakeAndTimeUpDecidesByKillsWithoutRevive()
	{
		GameHost.Start();
		opp = null;
		// Gems and a revive potion are both on hand, yet in fake PvP a fall neither opens a popup
		// nor pauses time.
		P.Gems = 10;
		P.InGameItemQty["CI17_RevivePotion"] = 1;
		Open(GamePlayMode.FakePVP);
		Assert.True(lm.PendingStartGame);
		Assert.Equal(180f, timer.TimeLimit);
		// The start stays pending through frame 28 after opening and is released by frame 30.
		Run(27);
		Assert.True(lm.PendingStartGame);
		Run(3);
		Assert.False(lm.PendingStartGame);

		C<ReviveManager>().StartReviveProcess(hero);
		Assert.Null(Popup());
		Assert.Equal(1f, Time.timeScale);

		Character mine = Unit<Character>("G01", UnitOwner.Player);
		// Two enemies and one player unit fall, and nothing is decided until time runs out. At 180
		// seconds the side with more kills wins: 2 against 1 here, and the enemy portal is marked
		// Lose.
		Kill(Foe(), Foe(), mine);
		Assert.Equal(PlayerWinLose.Normal, lm.PlayerWinLose);
		timer.EllapsedTime = 180f;
		Run(1);
		Assert.Equal(PlayerWinLose.Win, lm.PlayerWinLose);
		Assert.Equal(new[] { END }, fsm.SentEvents);
		Assert.Equal(PlayerWinLose.Lose, um.enemyPortal.winLose);
	}

	[Fact]
	public void PvpHostStartsOnTheAnswerSavesTheRecordAndSendsTheGameEnd()
	{
		GameHost.Start();
		Match(true);
		Open(GamePlayMode.PVP);
		Assert.True(lm.PendingStartGame);
		Assert.Equal(180f, timer.TimeLimit);
		// The host sends its StartGameReady request between frame 28 and frame 30, then stays
		// pending until the opponent's response arrives.
		Run(27);
		Assert.Null(Got(CustomRequest.StartGameReady));
		Run(3);
		Assert.NotNull(Got(CustomRequest.StartGameReady));
		Assert.True(lm.PendingStartGame);
		Send(CustomResponse.StartGameReady);
		Assert.False(lm.PendingStartGame);

		// Killing an enemy hero wins the PvP game. The host saves a win record and sends the
		// opponent a GameEnd with the opposite result and 0 points.
		Kill(Foe(), Unit<Hero>("Hero3", UnitOwner.Enemy));
		Assert.Equal(PlayerWinLose.Win, lm.PlayerWinLose);
		Assert.Equal(2, lm.PvpAwardPoint);
		Assert.Equal(1, Manager.UserProfileManager.PVPRecordWin);
		Hashtable end = Got(CustomRequest.GameEnd);
		Assert.Equal(PlayerWinLose.Lose, (PlayerWinLose)end[ParamKeyGameEnd.PlayerWinLose]);
		Assert.Equal(0, end[ParamKeyGameEnd.PVPAwardPoint]);
		Assert.Equal(new[] { END }, fsm.SentEvents);

		// Once the level is gone, a later disconnect no longer reaches it.
		GameHost.LoadScene("Map");
		ExitGames.Client.Photon.LoadBalancing.GameServerStandIn.Drop(opp);
		opp = null;
		Run(2);
		// The FSM's disconnect variable stays 0.
		Assert.Equal(0, fsm.FsmVariables.GetFsmInt("playerDisconnect").Value);
	}

	[Fact]
	public void PvpClientTakesTheHostsResultAndADisconnectDrawsWithItsPopup()
	{
		GameHost.Start();
		Match(false);
		Open(GamePlayMode.PVP);
		// The client answers the host's request with the matching response and starts at once.
		Send(CustomRequest.StartGameReady);
		Assert.NotNull(Got(CustomResponse.StartGameReady));
		Assert.False(lm.PendingStartGame);
		Kill(Foe());
		// On the client, time running out decides nothing; only the host's GameEnd does.
		timer.EllapsedTime = 180f;
		Run(2);
		Assert.Equal(PlayerWinLose.Normal, lm.PlayerWinLose);
		// The host's result and points are applied as sent. The loss is recorded, and the enemy
		// portal is marked Win.
		Send(CustomRequest.GameEnd, ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Lose, ParamKeyGameEnd.PVPAwardPoint, 3);
		Assert.Equal(PlayerWinLose.Lose, lm.PlayerWinLose);
		Assert.Equal(3, lm.PvpAwardPoint);
		Assert.Equal(1, Manager.UserProfileManager.PVPRecordLose);
		Assert.Equal(PlayerWinLose.Win, um.enemyPortal.winLose);
		Assert.Equal(new[] { END }, fsm.SentEvents);

		Open(GamePlayMode.PVP);
		// The opponent dropping draws the game, sets the elapsed time to the 180-second limit and
		// stores Opponent in the FSM's disconnect variable.
		ExitGames.Client.Photon.LoadBalancing.GameServerStandIn.Drop(opp);
		opp = null;
		Run(2);
		Assert.Equal(PlayerWinLose.Draw, lm.PlayerWinLose);
		Assert.Equal(180f, timer.EllapsedTime);
		Assert.Equal((int)DisconnectState.Opponent, fsm.FsmVariables.GetFsmInt("playerDisconnect").Value);
		lm.ShowDisconnectPopup((int)DisconnectState.Opponent);
		Run(1);
		Assert.Equal(L("txt_OpponentDisconnectInGame"), GameHost.Get<UILabel>(Popup(), "message").text);
		// Confirming the disconnect popup sends FINISHED to the FSM.
		Popup().ConfirmPressed();
		Assert.Contains("FINISHED", fsm.SentEvents);
	}

	[Fact]
	public void BeforeGameItemsActAtTheStartAndSlotItemsSpendStockOnlyWhenApplied()
	{
		GameHost.Start();
		opp = null;
		// The stocks are 2 and 1 and the points 30 before opening. Starting the level adds each
		// item's component, saves the stocks as 1 and 0, empties the activated list and lists both
		// as buffs. BonusRound becomes 1, and the points rise to 60.
		P.ActivatedItem.AddRange(new[] { "CI09_LuckyPotion", "CI20_EPPotion" });
		P.BeforeGameItemQty["CI09_LuckyPotion"] = 2;
		P.BeforeGameItemQty["CI20_EPPotion"] = 1;
		Manager.UserProfileManager.PvpPoint = 30f;
		Open(GamePlayMode.PVE);
		SlotItemButton slot = new GameObject("Slot").AddComponent<SlotItemButton>();
		slot.itemKey = "CI06_SuperArmorPotion";
		Run(1);
		GameObject active = GameObject.Find("ActivitedItem");
		Assert.NotNull(active.GetComponent<LuckyPotion>());
		Assert.NotNull(active.GetComponent<EPPotion>());
		Assert.Equal("CI09_LuckyPotion:1,CI20_EPPotion:0", PlayerPrefs.GetString(P.HeroKey + "_BeforeGameItemQty"));
		Assert.Empty(P.ActivatedItem);
		Assert.Equal(new[] { "CI09_LuckyPotion", "CI20_EPPotion" }, C<ItemManager>().ActivitedBuffKeys);
		Assert.Equal(1f, C<DropItemsManager>().BonusRound);
		Assert.Equal(60f, Manager.UserProfileManager.PvpPoint);

		// With no stock the click does nothing. With 2 in stock it applies invincibility and
		// spends one, and a third click while the buff lasts spends nothing more.
		GameHost.Click(slot);
		Assert.Null(hero.GetComponent<InvincibleBuff>());
		P.InGameItemQty["CI06_SuperArmorPotion"] = 2;
		GameHost.Click(slot);
		Assert.NotNull(hero.GetComponent<InvincibleBuff>());
		Assert.Equal(1, P.InGameItemQty["CI06_SuperArmorPotion"]);
		GameHost.Click(slot);
		Assert.Equal(1, P.InGameItemQty["CI06_SuperArmorPotion"]);
		// Damage is ignored while the buff holds; 51 frames later the buff is gone and 50 damage
		// lands.
		hero.TakeDamage(50f);
		Assert.Equal(100f, hero.Hp);
		Run(51);
		Assert.Null(hero.GetComponent<InvincibleBuff>());
		hero.TakeDamage(50f);
		Assert.Equal(50f, hero.Hp);

		P.ActivatedItem.Add("CI09_LuckyPotion");
		// In fake PvP the potion's component is still added and its stock spent, going from 1 to
		// 0. No bonus round is set and no buff is listed.
		Open(GamePlayMode.FakePVP);
		Assert.NotNull(GameObject.Find("ActivitedItem").GetComponent<LuckyPotion>());
		Assert.Equal(0, P.BeforeGameItemQty["CI09_LuckyPotion"]);
		Assert.Equal(0f, C<DropItemsManager>().BonusRound);
		Assert.Empty(C<ItemManager>().ActivitedBuffKeys);
	}

	[Fact]
	public void TutorialSetupLocksTheControlsEmptiesTheManaAndLeavesItemsOff()
	{
		GameHost.Start();
		opp = null;
		P.ActivatedItem.Add("CI09_LuckyPotion");
		P.BeforeGameItemQty["CI09_LuckyPotion"] = 1;
		P.InGameItemQty["CI06_SuperArmorPotion"] = 1;
		// tutorialMode is set in the callback, before the item manager wakes; the buff is still
		// listed, but BonusRound stays 0.
		Open(GamePlayMode.PVE, go => go.GetComponent<ItemManager>().tutorialMode = true);
		Assert.Equal(new[] { "CI09_LuckyPotion" }, C<ItemManager>().ActivitedBuffKeys);
		Assert.Equal(0f, C<DropItemsManager>().BonusRound);
		SlotItemButton slot = GameHost.Build<SlotItemButton>("Slot", false, new GameObject("ItemControl").transform);
		slot.itemKey = "CI06_SuperArmorPotion";
		SkillButton skill = GameHost.Build<SkillButton>("Skill", false, new GameObject("SkillControl").transform);
		SummonButton[] summons = { GameHost.Build<AutoHeroSummonButton>("Auto", false, new GameObject("AutoHeroControl").transform),
			GameHost.Build<SummonButton>("Summon", false, new GameObject("SummonControl").transform) };
		foreach (SummonButton s in summons)
		{
			s.gameObject.AddComponent<BoxCollider>();
			// The summon sprites start disabled so the test can see the tutorial setup enable them
			// again.
			Sprite(s).enabled = false;
		}
		TutorialObjectCollector col = new GameObject("Tutorial").AddComponent<TutorialObjectCollector>();
		col.mpGenerator = C<MPGenerator>();
		// The MP button sits on the parent of a fresh sprite, so the sprite is the button's child
		// and serves as its meter.
		col.mpButton = Sprite(new GameObject("MPButton").transform).transform.parent.gameObject.AddComponent<MPButton>();
		col.mpButton.mpGenerator = col.mpGenerator;
		Run(5);

		// Entering the setup with the collector as FSM owner locks every button and greys the
		// summon sprites. It also resets the MP level to 0 with 30 required.
		new TutorialSetup { Fsm = new Fsm { Owner = col.gameObject } }.OnEnter();
		Assert.True(slot.locked && skill.locked);
		foreach (SummonButton s in summons)
		{
			Assert.True(s.locked && !s.enabled && !s.GetComponent<Collider>().enabled);
			Assert.Equal(-1, s.summonIndex);
			UISprite sprite = s.GetComponentInChildren<UISprite>();
			Assert.True(sprite.enabled);
			Assert.Equal(Color.grey, sprite.color);
		}
		Assert.Equal(0, col.mpGenerator.CurrentMPLevel);
		Assert.Equal(30f, col.mpGenerator.RequireMP);
		UISprite meter = col.mpButton.GetComponentInChildren<UISprite>();
		Assert.Equal(Color.grey, meter.color);
		// A locked slot spends nothing; after 31 frames the meter turns white again.
		GameHost.Click(slot);
		Assert.Equal(1, P.InGameItemQty["CI06_SuperArmorPotion"]);
		Run(31);
		Assert.Equal(Color.white, meter.color);
	}

	static UISprite Sprite(Component parent)
	{
		// A new sprite parented under the given component's transform.
		UISprite s = new GameObject("Sprite").AddComponent<UISprite>();
		s.transform.parent = parent.transform;
		return s;
	}

	[Fact]
	public void DropsForceOnAFirstClearKeepToTheReplayLimitsAndPickedItemsAreSaved()
	{
		GameHost.Start();
		opp = null;
		Open(GamePlayMode.PVE);
		DropItemsManager d = C<DropItemsManager>();
		d.AutoCollect = true;
		// On a first clear every drop with probability 1 lands and is auto-collected: 3 × 20 coins
		// make 60, and the gems come to 2. Of the two limited items only the armor potion enters
		// the picked list. Saving adds the coins, gems and one potion to the profile.
		Kill(Foe("Coins", "1", "20"), Foe("Coins", "1", "20"), Foe("Coins", "1", "20"), Foe("Gems", "1", "2"),
			Foe("CI22_SummonCoolDown", "1", ""), Foe("CI06_SuperArmorPotion", "1", ""));
		Assert.Equal(60, d.CollectedCoins);
		Assert.Equal(2, d.CollectedGems);
		Assert.Equal(new[] { "CI06_SuperArmorPotion" }, d.PickedList);
		Assert.Equal("icon_armor,cookie_big,cookie_big", d.GetPickedItemIcons(true));
		Assert.Equal("icon_armor", d.GetPickedItemIcons(false));
		d.SavePickedItem();
		d.SavePickedCoins();
		Assert.Equal(60, P.Coins);
		Assert.Equal(2, P.Gems);
		Assert.Equal(1, P.InGameItemQty["CI06_SuperArmorPotion"]);

		// Replay of level 1: coins 25, gems 0, mana 22, limited items 0; nothing is forced. The
		// device writes numbers with a decimal comma; the data's "0.5" still halves.
		P.LevelProgress[1] = 2;
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Open(GamePlayMode.PVE);
		d = C<DropItemsManager>();
		d.AutoCollect = true;
		MPGenerator mp = C<MPGenerator>();
		mp.mpPerSecond = 0f;
		mp.CurrentMPLevel = 0;
		Kill(Foe("Coins", "1", "20"), Foe("Coins", "1", "20"), Foe("Coins", "0", "5", "MP", "1", "10"),
			Foe("Coins", "0", "5", "MP", "1", "10"), Foe("Coins", "0", "5", "MP", "1", "10"),
			Foe("Gems", "1", "1", "CI06_SuperArmorPotion", "1", ""));
		// Trace: the two coin drops of 20 are halved to 20 in all, within the 25 limit. MP drops
		// of 10 stop at 20 because a third would pass 22. Gems and the limited item are held at 0,
		// and the "0" probability coins never drop.
		Assert.Equal(20, d.CollectedCoins);
		Assert.Equal(0, d.CollectedGems);
		Assert.Equal(20, mp.CurrentMPLevel);
		Assert.DoesNotContain("CI06_SuperArmorPotion", d.PickedList);
		CultureInfo.CurrentCulture = culture;

		// A unit read from the configuration rolls its drops in the file's order.
		Character e01 = Unit<Character>("E01", UnitOwner.Enemy);
		// Both dictionaries keep the order in which the entries were added, so the keys compare in
		// sequence.
		Assert.Equal(new[] { "Coins", "Gems", "MP" }, e01.BasicItemDict.Keys);
		Assert.Equal(new[] { "CI06_SuperArmorPotion", "CI17_RevivePotion", "CI09_LuckyPotion" }, e01.ItemList.Keys);
	}

	[Fact]
	public void AFallenHeroOrPortalIsRevivedByPotionOrGemsUntilADecline()
	{
		GameHost.Start();
		opp = null;
		// A potion alone pays for the revive, whatever the gems.
		P.Gems = 0;
		P.InGameItemQty["CI17_RevivePotion"] = 1;
		// Tweening stays on here, so the popup shows through its animation.
		Open(GamePlayMode.PVE, null, true);
		hero.TakeDamage(1000f);
		Run(11);
		MessagePopup p = Popup();
		// After 11 frames the offer shows the hero's name, time is stopped and the Warning sound
		// has played.
		Assert.Equal(string.Format(L("txt_ReviveHero"), L("txt_Hero01Name")), GameHost.Get<UILabel>(p, "title").text);
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("Warning", AudioSource.Played);
		// Confirming resumes time, restores 100 Hp and saves the potion stock as 0. Invincibility
		// covers the hero and the home portal for between 46 and 51 frames.
		p.ConfirmPressed();
		Run(1);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(100f, hero.Hp);
		Assert.Contains("CI17_RevivePotion:0", PlayerPrefs.GetString(P.HeroKey + "_InGameItemQty"));
		Assert.NotNull(hero.GetComponent<InvincibleBuff>());
		Assert.NotNull(um.HomePortal.GetComponent<InvincibleBuff>());
		Run(45);
		Assert.NotNull(hero.GetComponent<InvincibleBuff>());
		Run(6);
		Assert.Null(hero.GetComponent<InvincibleBuff>());

		// No potion left: the offer buys one for gems.
		P.Gems = 10;
		// With no potion left, the portal's revive costs 5 of the 10 gems, and the potion stock
		// stays 0.
		um.HomePortal.TakeDamage(1000f);
		Run(11);
		Assert.Equal(L("txt_RevivePortal"), GameHost.Get<UILabel>(Popup(), "title").text);
		Popup().ConfirmPressed();
		Run(1);
		Assert.Equal(5, P.Gems);
		Assert.Equal(0, P.InGameItemQty["CI17_RevivePotion"]);
		Assert.NotNull(um.HomePortal.GetComponent<InvincibleBuff>());
		Run(51);

		hero.TakeDamage(1000f);
		Run(11);
		// Declining leaves the hero destroyed and the game lost. A later portal fall then offers
		// no popup and costs no gems.
		Popup().ClosePressed();
		Run(11);
		Assert.False(hero);
		Assert.Equal(PlayerWinLose.Lose, lm.PlayerWinLose);
		Character portal = um.HomePortal;
		portal.TakeDamage(1000f);
		Run(1);
		Assert.Null(Popup());
		Assert.False(portal);
		Assert.Equal(5, P.Gems);
	}
}
