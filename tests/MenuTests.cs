/*
 * Drives the game's menu screens through a simulated engine and checks what each one does: title,
 * hero profile, opening and ending, options, map, stage unlocking and the daily reward. Each test
 * starts the game host, builds a scene with Open (which loads a popup root, a sound player and the
 * panel under a root kept inactive until set-up is done), then taps buttons, presses Escape or
 * advances engine time. After each step it asserts on the scene queued next, on popups, and on the
 * selected profile, the SDK request log, opened URLs and sounds played. Helpers fetch fields by
 * name through GameHost, so the string arguments must match the panels' field names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Muneris;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class MenuTests
{
	/// <summary>
	/// Reads the named field of o through GameHost.Get; every panel lookup in these tests goes
	/// through this or Tap.
	/// </summary>
	static T F<T>(object o, string field) { return GameHost.Get<T>(o, field); }
	static string L(string key) { return Localization.instance.Get(key); }
	static Scene Next { get { return F<Scene>(Manager.SceneManager, "nextScene"); } }
	static UserProfile Pro { get { return Manager.UserProfileManager.GetSelectedProfile(); } }
	static UserProfileManager Upm { get { return Manager.UserProfileManager; } }
	/// <summary>
	/// Counts exact matches in the SDK request log, so a request asked twice reads 2.
	/// </summary>
	static int Asked(string what) { return MunerisSdk.Requests.Count(r => r == what); }
	static void Tap(object o, string field) { GameHost.Click(F<GameObject>(o, field).transform); }
	/// <summary>
	/// Escape takes effect only after a frame runs; exceptions caught during that frame are
	/// rethrown here so they fail the test.
	/// </summary>
	static void Key() { EngineHost.PressKey(KeyCode.Escape); EngineHost.RunFrame(); GameHost.ThrowCaught(); }
	/// <summary>
	/// Advances 1.2 s of engine time and rethrows anything caught meanwhile; the tests call it
	/// between opening a popup and pressing its buttons.
	/// </summary>
	static void Wait() { EngineHost.RunSeconds(1.2f); GameHost.ThrowCaught(); }
	/// <summary>
	/// Today plus the offset as eight digits, e.g. Day(-1) is yesterday; combined with ",n" it
	/// forms the last-gift record.
	/// </summary>
	static string Day(int days) { return DateTime.Today.AddDays(days).ToString("yyyyMMdd"); }
	/// <summary>
	/// The last popup controller under PopupRoot; LastOrDefault gives null when there is none, and
	/// Attr would then fail.
	/// </summary>
	static PopupController Top() { return GameObject.Find("PopupRoot").GetComponentsInChildren<PopupController>().LastOrDefault(); }
	static string Attr(string key) { return F<Definition>(Top(), "def").GetAttributeValue(key); }
	/// <summary>
	/// Turns items into a bool array so a whole on/off pattern can be compared in one assertion.
	/// </summary>
	static bool[] On<T>(IEnumerable<T> items, Func<T, bool> on) { return items.Select(on).ToArray(); }

	/// <summary>
	/// Named "Popup" plus the enum's number and given a UIPanel before its type is set.
	/// </summary>
	static T Popup<T>(PopupType type) where T : PopupController
	{
		T p = GameHost.Build<T>("Popup" + (int)type, true);
		p.gameObject.AddComponent<UIPanel>();
		GameHost.Set(p, "popupType", type);
		return p;
	}

	/// <summary>
	/// Needs the PopupRoot that Open builds, so it is only called from inside an Open set-up
	/// callback.
	/// </summary>
	static void AddPopup(PopupController p)
	{
		PopupRoot root = GameObject.Find("PopupRoot").GetComponent<PopupRoot>();
		root.preloadPopupList = root.preloadPopupList.Append(p).ToArray();
	}

	// The scene with its popup root, a sound player and T (its direct children get button
	// dispatchers); more finishes T before it wakes.
	static T Open<T>(string scene, Action<T> more, params PopupType[] popups) where T : Component
	{
		// t is only set if LoadScene runs the callback before returning, which the return below
		// relies on.
		T t = null;
		GameHost.LoadScene(scene, () => {
			GameHost.Build<PopupRoot>("PopupRoot").preloadPopupList =
				popups.Prepend(PopupType.Massage).Select(Popup<MessagePopup>).ToArray();
			GameObject root = new GameObject("UI Root");
			// Kept inactive so nothing built under it wakes until more has run; it is activated
			// last.
			root.SetActive(false);
			SoundControl sc = GameHost.Build<SoundControl>("Sound", false, root.transform);
			GameHost.Set(sc, "CommonSFXList", new[] { "Unlock", "Message", "Warning" }.Select(n => new AudioClip { name = n }).ToArray());
			GameHost.Set(sc, "SFXList", new AudioClip[0]);
			sc.BgmSound = new AudioClip { name = "Bgm" };
			t = GameHost.Build<T>(typeof(T).Name, false, root.transform);
			foreach (Transform c in t.transform.Cast<Transform>().ToArray()) c.gameObject.AddComponent<UIButtonEventDispatcher>();
			if (more != null) more(t);
			root.SetActive(true);
		});
		GameHost.ThrowCaught();
		return t;
	}

	// A scene's tutorial manager waits disabled on its own root object.
	static TutorialManager Tutorial(Component panel)
	{
		TutorialManager tm = F<TutorialManager>(panel, "tutorialManager");
		tm.enabled = false;
		tm.transform.parent = null;
		return tm;
	}

	/// <summary>
	/// Gives the popup a dayContent child to hold the day cards and starts the template card's glow
	/// disabled.
	/// </summary>
	static DailyRewardPopup DailyPopup()
	{
		DailyRewardPopup d = GameHost.Build<DailyRewardPopup>("DailyReward", true);
		d.gameObject.AddComponent<UIPanel>();
		GameObject day = new GameObject("dayContent");
		day.transform.parent = d.transform;
		GameHost.Set(d, "dayContent", day.transform);
		F<UISprite>(F<DailyRewardContent>(d, "dailyRewardContent"), "awardGlowImage").enabled = false;
		return d;
	}

	// The map after its 0.3 s wait, for the selected profile with this progress in areas 1 and 2.
	static MapPanel Map(int area1, int area2, int notified, int dungeon, int stage)
	{
		// Progress is written before Open so the panel sees it when it wakes.
		UserProfile p = Pro;
		p.LevelProgress[1] = area1;
		p.LevelProgress[2] = area2;
		p.UnlockNotificationDungeon = notified;
		p.CurrentDungeon = dungeon;
		p.CurrentStage = stage;
		MapPanel m = Open<MapPanel>("Map", q => {
			new GameObject("Posts").transform.parent = q.transform;
			// Three area buttons at x 100, 200 and 300; the arrow's position is later compared
			// with one of them.
			GameHost.Set(q, "mapButtons", Enumerable.Range(1, 3).Select(i => {
				GameObject b = GameHost.Build<UIImageButton>("Area" + i, false, q.transform).gameObject;
				b.AddComponent<UIButtonEventDispatcher>();
				b.transform.localPosition = new Vector3(i * 100, 50, 0);
				return b;
			}).ToArray());
			foreach (string f in new[] { "stageButtonParent", "stageArrow", "newLabel" })
			{
				GameObject g = new GameObject(f);
				g.transform.parent = q.transform;
				GameHost.Set(q, f, g.transform);
			}
			// The stage button template, with a collider and a label child whose text the map test
			// reads from each copy.
			GameObject sb = GameHost.Build<UIButton>("StageButton", true).gameObject;
			sb.AddComponent<UIButtonEventDispatcher>();
			sb.AddComponent<BoxCollider>();
			GameHost.Build<UILabel>("Label", false, sb.transform);
			GameHost.Set(q, "stageButtonPrefab", sb);
			// The stage popup starts hidden; clicking an unlocked area shows it.
			F<GameObject>(q, "popup").SetActive(false);
			AddPopup(DailyPopup());
		}, PopupType.DungeonUnlock, PopupType.SpecialPackage);
		// Longer than the map's 0.3 s wait, so any queued popup is already showing when Map
		// returns.
		EngineHost.RunSeconds(0.5f);
		GameHost.ThrowCaught();
		return m;
	}

	[Fact]
	public void TitleLinksShowTheBannerOrTheAlertEscapeClosesAsksThenQuitsAndStartGoesOnceAfterHalfASecond()
	{
		GameHost.Start();
		TitleEventListener t = Open<TitleEventListener>("Title", q => AddPopup(Popup<BannerPopup>(PopupType.Banner)));
		EngineHost.RunFrame();
		Tap(t, "moregameBt");
		Tap(t, "privacyBt");
		Tap(t, "likeBt");
		// Counts are never negative, so a product of 1 means each link was asked exactly once.
		Assert.Equal(1, Asked("ShowMoreApps") * Asked("ShowPrivacyPolicy"));
		Assert.StartsWith("http://www.facebook.com/", Application.OpenedUrls.Single());
		// Without banner data the advert button shows nothing; with it, a banner popup carrying
		// the image attribute.
		Tap(t, "advBt");
		Assert.False(Manager.PopupManager.IsShowing);
		MunerisSdk.Banner = new Dictionary<string, string> {
			{ MunerisController.KEY_BANNER_URL, "market://banner" }, { MunerisController.KEY_BANNER_IMG_URL, "banner.jpg" } };
		Tap(t, "advBt");
		Assert.Equal(PopupType.Banner, Top().GetPopupType());
		Assert.Equal("banner.jpg", Attr(MunerisController.KEY_BANNER_IMG_URL));
		Wait();
		Top().ConfirmPressed();
		Assert.Equal("market://banner", Application.OpenedUrls.Last());
		Wait();
		// Offline, the advert button shows a message popup with the connection error title
		// instead.
		Application.internetReachability = NetworkReachability.NotReachable;
		Tap(t, "advBt");
		Assert.Equal(PopupType.Massage, Top().GetPopupType());
		Assert.Equal(L("txt_ConnectionError"), Attr("Title"));
		Wait();
		// The first Escape closes the open popup; the next one opens the quit question.
		Key();
		Assert.False(Manager.PopupManager.IsShowing);
		Wait();
		Key();
		Assert.Equal(L("txt_QuitMessage"), Attr("Message"));
		Wait();
		Top().CancelPressed();
		Wait();
		Key();
		Assert.False(Application.QuitCalled);
		Wait();
		// Cancel leaves the game running; Confirm quits.
		Top().ConfirmPressed();
		Assert.True(Application.QuitCalled);
		Application.QuitCalled = false;
		Wait();
		// After quit has been confirmed once, Escape quits straight away without showing a popup.
		Key();
		Assert.True(Application.QuitCalled);
		Assert.False(Manager.PopupManager.IsShowing);

		Tap(t, "optionBt");
		Assert.Equal(Scene.Option, Next);
		// Two taps still queue one change: after 4 frames the next scene is still Option, after 6
		// it is UserProfile, and the ads are asked for once.
		Tap(t, "startBt");
		Tap(t, "startBt");
		EngineHost.RunFrames(4);
		Assert.Equal(Scene.Option, Next);
		EngineHost.RunFrames(2);
		Assert.Equal(Scene.UserProfile, Next);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(1, Asked("LoadAds UserProfile"));
		GameHost.ThrowCaught();
	}

	/// <summary>
	/// Concatenates the enabled state of every pip in the three stat rows, e.g. "110111100" is rows
	/// 110, 111 and 100.
	/// </summary>
	static string Pips(UserProfilePanel p)
	{
		return string.Concat(F<GameObject[]>(p, "statusSpriteObject").SelectMany(r => r.GetComponentsInChildren<UISprite>()).Select(s => s.enabled ? 1 : 0));
	}

	[Fact]
	public void ProfileArrowsCycleTheHeroesWithTheirStatsResetAsksThenRestoresAndContinueStoresTheHero()
	{
		GameHost.Start();
		// Hero2 is selected before the panel wakes, so it starts centred with Hero2's text and
		// stats.
		Upm.SetSelectedHero("Hero2");
		UserProfilePanel p = Open<UserProfilePanel>("Profile", q => {
			GameHost.Set(q, "heroImages", Enumerable.Range(0, 3).Select(i => {
				tk2dSprite s = GameHost.Build<tk2dSprite>("Hero" + i, false, q.transform);
				s.gameObject.AddComponent<TweenPosition>();
				s.transform.localPosition = new Vector3(i * 100, 0, 0);
				return s;
			}).ToArray());
			GameHost.Set(q, "statusSpriteObject", Enumerable.Range(0, 3).Select(i => {
				GameObject row = new GameObject("Row" + i);
				row.transform.parent = q.transform;
				for (int j = 0; j < 3; j++) GameHost.Build<UISprite>("Pip", false, row.transform);
				return row;
			}).ToArray());
		});
		EngineHost.RunFrame();
		tk2dSprite[] heroes = F<tk2dSprite[]>(p, "heroImages");
		Assert.Equal(L("txt_Hero02Desc_long"), F<UILabel>(p, "heroDesc").text);
		Assert.Equal("name_Hero2_en", F<UISprite>(p, "heroNameSp").spriteName);
		Assert.Equal("Lv. 1", F<UILabel>(p, "heroInfo").text);
		Assert.Equal("110111100", Pips(p));
		// The centred hero sits at zero with scale 1; the others are scaled 0.8, with Hero1 at x
		// 200.
		Assert.True(heroes[1].transform.localPosition == Vector3.zero && heroes[0].transform.localPosition == new Vector3(200, 0, 0));
		Assert.True(heroes[1].transform.localScale == Vector3.one && heroes[0].transform.localScale == new Vector3(0.8f, 0.8f, 0.8f));
		// Right moves Hero2 to Hero3; after the tween Hero3 is at zero and full size.
		Tap(p, "rightButton");
		Assert.Equal("Hero3", Upm.GetSelectedHero());
		Assert.Equal("100110111", Pips(p));
		Assert.Equal(L("txt_Hero03Desc_long"), F<UILabel>(p, "heroDesc").text);
		Wait();
		Assert.Equal(new[] { 100f, 200f, 0f }, heroes.Select(h => h.transform.localPosition.x));
		Assert.Equal(new[] { 0.8f, 0.8f, 1f }, heroes.Select(h => h.transform.localScale.x));
		// Right from the last hero wraps to Hero1, and left from Hero1 wraps back to Hero3.
		Tap(p, "rightButton");
		Assert.Equal("Hero1", Upm.GetSelectedHero());
		Assert.Equal("111110100", Pips(p));
		Tap(p, "leftButton");
		Assert.Equal("Hero3", Upm.GetSelectedHero());

		Pro.Coins = 500;
		Pro.UnitLevel["Hero3"] = 4;
		Pro.SaveUserProfile();
		// Reset asks with a red title; Cancel keeps the 500 coins, Confirm clears them and a new
		// Hero3 profile reports level 1.
		Tap(p, "resetButton");
		Assert.Equal("[FF0000]" + L("txt_Reset"), Attr("Title"));
		Wait();
		Top().CancelPressed();
		Assert.Equal(500, Pro.Coins);
		Wait();
		Tap(p, "resetButton");
		Wait();
		Top().ConfirmPressed();
		Assert.Equal(0, Pro.Coins);
		Assert.Equal(1, new UserProfile("Hero3", false).HeroLevel);

		// Continue selects the hero shown on the panel (Hero3), not the one set here.
		Upm.SetSelectedHero("Hero1");
		Tap(p, "continueButton");
		Assert.Equal("Hero3", Upm.GetSelectedHero());
		Assert.Equal(Scene.OP_Hero3, Next);
		// Once the opening has been watched, Continue goes to map selection instead of the hero's
		// opening.
		Pro.isWatchedOpening = true;
		Tap(p, "continueButton");
		Assert.Equal(Scene.MapSelection, Next);
	}

	[Fact]
	public void OpeningSkipsOnlyInsideTheSkipWindowItsEndRecordsTheOpeningAndEndingShowsTheSelectedHero()
	{
		GameHost.Start();
		TutorialManager tm = null;
		// The scene name comes from the scene manager's own name table for Hero1's opening.
		OpeningEventListener o = Open<OpeningEventListener>(GameHost.Get<System.Collections.Generic.Dictionary<Scene, string>>(Manager.SceneManager, "sceneName")[Scene.OP_Hero1], q => {
			q.gameObject.AddComponent<Animation>();
			tm = Tutorial(q);
		});
		Assert.Contains("Bgm", AudioSource.Played);
		// Escape before the skip window and after it closes does nothing; no game ads are asked
		// for.
		Key();
		o.EnableSkip();
		o.DisableSkip();
		Key();
		Assert.Equal(0, Asked("LoadAds PlayGame"));
		// The end of the opening starts the tutorial in PVE mode, and a new Hero1 profile also has
		// the opening marked watched.
		o.AnimationEnd();
		Assert.Equal(Scene.PlayGame, Next);
		Assert.True(tm.enabled);
		Assert.Equal(GamePlayMode.PVE, Pro.GameMode);
		Assert.True(new UserProfile("Hero1", false).isWatchedOpening);
		tm.enabled = false;
		// With the tutorial passed, the opening ends on the profile screen, while a skip goes to
		// the game without enabling the tutorial.
		Pro.isPassedTutorial = true;
		o.AnimationEnd();
		Assert.Equal(Scene.UserProfile, Next);
		o.EnableSkip();
		Key();
		Assert.Equal(Scene.PlayGame, Next);
		Assert.False(tm.enabled);

		Upm.SetSelectedHero("Hero2");
		// Each hero sprite gets a Renderer; only the selected hero's one is left enabled.
		EndingPanel e = Open<EndingPanel>("Ending", q => GameHost.Set(q, "heroSprite", Enumerable.Range(0, 3).Select(i => {
			GameObject g = new GameObject("Hero" + i);
			g.AddComponent<Renderer>();
			return g;
		}).ToArray()));
		EngineHost.RunFrame();
		GameHost.ThrowCaught();
		Assert.Equal("Leen saved the land. Thanks for playing!", F<UILabel>(e, "endingMessage").text);
		Assert.Equal(new[] { false, true, false }, On(F<GameObject[]>(e, "heroSprite"), g => g.GetComponent<Renderer>().enabled));
	}

	[Fact]
	public void OptionsSaveAndPlayVolumesSlideTheSoundPanelSwitchOrRestoreTheLanguageAndLeave()
	{
		GameHost.Start();
		TutorialManager tm = null;
		GameObject font = null;
		OptionPanel o = Open<OptionPanel>("Options", q => {
			TweenPosition tw = F<GameObject>(q, "soundButton").AddComponent<TweenPosition>();
			tw.enabled = false;
			tw.eventReceiver = q.gameObject;
			tw.callWhenFinished = "SoundButtonTweenEnd";
			F<GameObject>(q, "soundButton").AddComponent<BoxCollider>();
			F<GameObject>(q, "touchBlock").AddComponent<BoxCollider>();
			F<UISlider>(q, "sfxSlider").eventReceiver = F<UISlider>(q, "bgmSlider").eventReceiver = q.gameObject;
			F<UISlider>(q, "sfxSlider").functionName = "OnSFXSliderChange";
			F<UISlider>(q, "bgmSlider").functionName = "OnBGMSliderChange";
			tm = Tutorial(q);
			MessagePopup lang = Popup<MessagePopup>(PopupType.Language);
			LanguageButtonControl lc = GameHost.Build<LanguageButtonControl>("Languages", false, lang.transform);
			GameHost.Set(lc, "langButtonDispatchers", new[] { "English", "Chinese" }
				.Select(n => GameHost.Build<UIButtonEventDispatcher>(n, false, lc.transform)).ToArray());
			AddPopup(lang);
			font = new GameObject("Small_Chinese");
			font.AddComponent<UIFont>();
			EngineHost.MarkPrefab(font);
			EngineHost.RegisterResource("Fonts/Small_Chinese", font);
		});
		Assert.Equal(Manager.Version, F<UILabel>(o, "versionLabel").text);
		Assert.False(F<GameObject>(o, "achButton").activeSelf);
		// Moving a slider stores its value as the volume and plays the warning clip and then the
		// music.
		F<UISlider>(o, "sfxSlider").sliderValue = 0.5f;
		F<UISlider>(o, "bgmSlider").sliderValue = 0.25f;
		GameHost.ThrowCaught();
		Assert.Equal(0.5f, Upm.SoundEffectVolume);
		Assert.Equal(0.25f, Upm.BackgroundMusicVolume);
		Assert.Equal(new[] { "Warning", "Bgm" }, AudioSource.Played.TakeLast(2));
		AudioSource bgm = Manager.Audio.gameObject.GetComponents<AudioSource>()[0];
		Assert.True(bgm.isPlaying && bgm.volume == 0.25f);

		GameObject sound = F<GameObject>(o, "soundButton");
		UIPanel panel = F<UIPanel>(o, "soundSettingPanel");
		Collider block = F<GameObject>(o, "touchBlock").GetComponent<Collider>();
		Assert.False(panel.enabled);
		// The sound button's collider is off while it tweens; after the tween it sits at x -220,
		// the panel is on and the touch block off.
		Tap(o, "soundButton");
		Assert.False(sound.GetComponent<Collider>().enabled);
		Wait();
		Assert.True(sound.transform.localPosition == new Vector3(-220, 100, 0));
		Assert.True(panel.enabled && sound.GetComponent<Collider>().enabled && !block.enabled);
		// The second tap hides the panel at once; after the tween the button is back at x 0 and
		// the block is on again.
		Tap(o, "soundButton");
		Assert.False(panel.enabled);
		Wait();
		Assert.True(sound.transform.localPosition == new Vector3(0, 100, 0));
		Assert.True(!panel.enabled && block.enabled);

		Tap(o, "csButton");
		Assert.Equal(1, Asked("ShowCustomerSupport"));
		// Leaving and coming back wires each button once again.
		o.gameObject.SetActive(false);
		o.gameObject.SetActive(true);
		Tap(o, "csButton");
		Assert.Equal(2, Asked("ShowCustomerSupport"));
		// The first pass checks that Cancel restores English; the second keeps Chinese and leaves
		// its popup open for Confirm.
		for (int pass = 0; pass < 2; pass++)
		{
			Tap(o, "languageButton");
			Wait();
			LanguageButtonControl lc = Top().GetComponentInChildren<LanguageButtonControl>();
			GameHost.Click(F<UIButtonEventDispatcher[]>(lc, "langButtonDispatchers")[1]);
			Assert.Equal(GameLanguage.Chinese, Upm.CurrentLanguage);
			Assert.Equal("語言 - [00FFFF]中文", F<UILabel>(lc, "titleLabel").text);
			Assert.Same(font.GetComponent<UIFont>(), F<UILabel>(lc, "titleLabel").font);
			if (pass == 1) break;
			Top().CancelPressed();
			Assert.Equal(GameLanguage.English, Upm.CurrentLanguage);
			Assert.Equal("Language", L("txt_Language"));
			Wait();
		}
		// Confirm keeps Chinese for the localized texts and reloads the options scene.
		Top().ConfirmPressed();
		Assert.Equal("語言", L("txt_Language"));
		Assert.Equal(Scene.Option, Next);

		// The tutorial button forces PVE mode, enables the tutorial and goes to the game.
		Pro.GameMode = GamePlayMode.PVP;
		Tap(o, "tutorialButton");
		Assert.True(tm.enabled);
		Assert.Equal(GamePlayMode.PVE, Pro.GameMode);
		Assert.Equal(Scene.PlayGame, Next);
		// Back writes the slider values (0.5 and 0.25) back over these volumes before going to the
		// title.
		Upm.SoundEffectVolume = Upm.BackgroundMusicVolume = 1f;
		Tap(o, "backButton");
		Assert.Equal(0.5f, Upm.SoundEffectVolume);
		Assert.Equal(0.25f, Upm.BackgroundMusicVolume);
		Assert.Equal(Scene.Title, Next);
	}

	[Fact]
	public void MapColoursAreasListsStagesPicksAStageAndQueuesTheNoticeTheRatingOrTheOffer()
	{
		GameHost.Start();
		// Area 1 at progress 3, nothing notified yet: no popup shows, but the notified dungeon is
		// saved as 1.
		MapPanel m = Map(3, 0, 0, 1, 1);
		GameObject[] areas = F<GameObject[]>(m, "mapButtons");
		// Colour by state: area 1 white, area 2 grey and area 3 black.
		Assert.Equal(new[] { Color.white, Color.grey, Color.black }, areas.Select(a => a.GetComponent<UIImageButton>().target.color));
		Assert.True(areas[0].transform.localPosition == F<Transform>(m, "stageArrow").localPosition);
		Assert.False(Manager.PopupManager.IsShowing);
		Assert.Equal(1, new UserProfile("Hero1", false).UnlockNotificationDungeon);
		Assert.True(F<GameObject>(m, "rewardButton").activeSelf);
		GameObject popup = F<GameObject>(m, "popup");
		Transform list = F<Transform>(m, "stageButtonParent");
		// Clicking locked area 2 leaves the stage popup closed.
		GameHost.Click(areas[1].transform);
		Assert.False(popup.activeSelf);
		GameHost.Click(areas[0].transform);
		Assert.True(popup.activeSelf);
		Transform[] stages = list.Cast<Transform>().ToArray();
		// Each area lists five stages; with progress 3 only stages 1 to 3 are enabled and later
		// labels are grey.
		Assert.Equal("1 2 3 4 5", string.Join(" ", stages.Select(t => t.GetComponentInChildren<UILabel>().text)));
		Assert.Equal(new[] { true, true, true, false, false }, On(stages, t => t.GetComponent<UIButton>().isEnabled));
		Assert.Equal(Color.gray, stages[3].GetComponentInChildren<UILabel>().color);
		Assert.Equal("Green Fields", F<UILabel>(m, "stageName").text);
		Transform fresh = F<Transform>(m, "newLabel");
		Assert.True(fresh.gameObject.activeSelf && fresh.localPosition == new Vector3(250, -20, -400));
		// A click on locked stage 5 changes nothing; stage 2 is stored and goes to the upgrade
		// menu.
		GameHost.Click(stages[4]);
		Assert.Equal(1, Pro.CurrentStage);
		GameHost.Click(stages[1]);
		Assert.Equal(2, Pro.CurrentStage);
		Assert.Equal(Scene.UpgradeMenu, Next);
		// Escape closes the popup and removes its stage buttons; reopening builds all five again.
		Key();
		Assert.False(popup.activeSelf);
		Assert.Equal(0, list.childCount);
		GameHost.Click(areas[0].transform);
		Assert.Equal(5, list.childCount);
		// With no popup open, Escape leaves for the profile screen.
		Key();
		Key();
		Assert.Equal(Scene.UserProfile, Next);

		// A gift taken today hides the reward button.
		PlayerPrefs.SetString(DailyRewardManager.KEY_LAST_GIFT, Day(0) + ",1");
		// Progress 6 unlocks area 2 beyond the notified 1, so the unlock popup shows with the
		// area's name and plays the unlock sound; the notified dungeon becomes 2.
		m = Map(6, 0, 1, 1, 1);
		Assert.False(F<GameObject>(m, "rewardButton").activeSelf);
		Assert.Equal(PopupType.DungeonUnlock, Top().GetPopupType());
		Assert.Equal("[00FFFF]Dark Forest", Attr("ImageText"));
		Assert.Equal(L("txt_Dungeon2Desc"), Attr("Message"));
		Assert.Equal("Unlock", AudioSource.Played.Last());
		Assert.Equal(2, new UserProfile("Hero1", false).UnlockNotificationDungeon);

		// Entering from stage 5 asks for a rating; after Cancel the chance reads 0.5.
		m = Map(6, 0, 2, 1, 5);
		Assert.Equal(L("txt_askRatingMsg"), Attr("Message"));
		Wait();
		Top().CancelPressed();
		Assert.Equal(0.5f, Upm.RatingPopupPercentage);
		// With the chance at 1 and a sale on, the special package shows and Confirm asks for the
		// purchase.
		Upm.RatingPopupPercentage = 1f;
		MunerisSdk.SpecialSale = true;
		m = Map(6, 0, 2, 2, 1);
		Assert.Equal(PopupType.SpecialPackage, Top().GetPopupType());
		Assert.Equal("5000 cookies and 50 gems for only $1.99", Attr("ImageText"));
		Wait();
		Top().ConfirmPressed();
		Assert.Equal(1, Asked("Purchase special_2days"));
		// Confirming the rating sets its chance to 0, opens a URL and then shows the special
		// package.
		m = Map(6, 0, 2, 3, 5);
		Assert.Equal(L("txt_askRatingMsg"), Attr("Message"));
		Wait();
		Top().ConfirmPressed();
		Assert.Equal(0f, Upm.RatingPopupPercentage);
		Assert.StartsWith("market://details?id=", Application.OpenedUrls.Last());
		Assert.Equal(PopupType.SpecialPackage, Top().GetPopupType());
		GameHost.ThrowCaught();
	}

	[Fact]
	public void AreasAndStagesUnlockByProgressPurchaseOrFinishingThePreviousAreaAndReplayMeansCleared()
	{
		GameHost.Start();
		UserProfile p = Pro;
		// Only stage 1-1 is open on a new profile; the last dungeon and stage are both 1.
		Assert.True(p.IsStageUnlocked(1, 1));
		Assert.False(p.IsStageUnlocked(1, 2) || p.IsDungeonUnlocked(2) || p.IsStageUnlocked(2, 1));
		Assert.Equal(1, p.GetLastDungeon());
		Assert.Equal(1, p.GetLastStage(1));
		// Progress in area 3 opens its stage 1 and makes it the last dungeon, but area 2 stays
		// locked.
		p.LevelProgress[3] = 1;
		Assert.True(p.IsStageUnlocked(3, 1));
		Assert.False(p.IsDungeonUnlocked(2));
		Assert.Equal(3, p.GetLastDungeon());
		p.LevelProgress[3] = 0;
		p.LevelProgress[1] = 5;
		Assert.True(p.IsStageUnlocked(1, 5));
		Assert.False(p.IsDungeonUnlocked(2));
		// Area 1 progress 6 opens area 2 stage 1 only; the last stage of area 1 stays 5.
		p.LevelProgress[1] = 6;
		Assert.True(p.IsStageUnlocked(2, 1));
		Assert.False(p.IsStageUnlocked(2, 2) || p.IsDungeonUnlocked(3));
		Assert.Equal(2, p.GetLastDungeon());
		Assert.Equal(5, p.GetLastStage(1));
		Assert.Equal(1, p.GetLastStage(2));
		// Stage 5 of area 1 is below its progress of 6, so it is a replay; stage 2-1 at progress 1
		// is not.
		p.CurrentStage = 5;
		Assert.True(p.IsReplay());
		p.CurrentDungeon = 2;
		p.CurrentStage = p.LevelProgress[2] = 1;
		Assert.False(p.IsReplay());
	}

	[Fact]
	public void DailyRewardShowsTheSevenDaysWithTodayHighlightedAndConfirmGrantsItOnce()
	{
		GameHost.Start();
		DailyRewardManager drm = Manager.DailyRewardManager;
		// A gap of two days restarts the streak at day 1.
		PlayerPrefs.SetString(DailyRewardManager.KEY_LAST_GIFT, Day(-2) + ",2");
		Assert.Equal(1, drm.AwardGift);
		// Yesterday's day 7 wraps round to day 1.
		PlayerPrefs.SetString(DailyRewardManager.KEY_LAST_GIFT, Day(-1) + ",7");
		Assert.Equal(1, drm.AwardGift);
		// Yesterday's day 2 continues the streak, so today is day 3.
		PlayerPrefs.SetString(DailyRewardManager.KEY_LAST_GIFT, Day(-1) + ",2");
		Assert.Equal(3, drm.AwardGift);
		// No gift has been taken today, so the reward button is active until tapped.
		MapPanel m = Map(1, 0, 1, 1, 1);
		Tap(m, "rewardButton");
		Assert.False(F<GameObject>(m, "rewardButton").activeSelf);
		DailyRewardPopup d = (DailyRewardPopup)Top();
		DailyRewardContent[] cards = F<Transform>(d, "dayContent").GetComponentsInChildren<DailyRewardContent>();
		// Seven cards 120 apart, centred on x 0.
		Assert.Equal(new[] { -360f, -240f, -120f, 0f, 120f, 240f, 360f }, cards.Select(c => c.transform.localPosition.x));
		Assert.Equal("Day 3", F<UILabel>(cards[2], "awardDay").text);
		Assert.Equal("X 300 X 1", F<UILabel>(cards[2], "awardCookies").text + " " + F<UILabel>(cards[2], "awardGems").text);
		Assert.Equal(new[] { false, false, true, false, false, false, false }, On(cards, c => F<UISprite>(c, "awardGlowImage").enabled));
		// Today's card is white and glows; later days are half grey.
		Assert.Equal(Color.white, F<UISprite>(cards[2], "awardImage").color);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), F<UISprite>(cards[3], "awardImage").color);
		// Day 1 has no gems, so its gem icon is off and its cookie icon drops to y -60 instead of
		// -10.
		Assert.False(F<UISprite>(cards[0], "gemsImage").enabled);
		Assert.Equal(-60f, F<UISprite>(cards[0], "cookiesImage").transform.localPosition.y);
		Assert.Equal(-10f, F<UISprite>(cards[2], "cookiesImage").transform.localPosition.y);
		int coins = Pro.Coins, gems = Pro.Gems;
		Wait();
		d.ConfirmPressed();
		// Confirm grants day 3's 300 coins and 1 gem, a new profile shows the same coins, and no
		// reward is left for today.
		Assert.Equal(coins + 300, Pro.Coins);
		Assert.Equal(gems + 1, Pro.Gems);
		Assert.Equal(coins + 300, new UserProfile("Hero1", false).Coins);
		Assert.False(drm.HasDailyReward());
		Assert.Equal(3, drm.AwardGift);
		Wait();
		// Showing the popup again and confirming grants nothing more.
		drm.ShowDailyRewardPopup();
		Wait();
		Top().ConfirmPressed();
		Assert.Equal(coins + 300, Pro.Coins);
		GameHost.ThrowCaught();
	}
}
