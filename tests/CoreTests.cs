/*
 * Tests that each start a fresh engine world with GameHost.Start and then drive the game's
 * managers: scene transitions, the panel stack, the popup stack and saved profiles. Simulated time
 * moves forward only through EngineHost.RunSeconds and RunFrame, so every assertion reads the
 * state at a known moment of a fade or show animation. Exceptions that game code throws inside the
 * engine are caught and stored, not propagated, so most tests end with GameHost.ThrowCaught to
 * turn them into failures. The helpers build what a scene or prefab would hold, and Go reduces a
 * Continue or Back click to the scene it picks.
 */
using System.Collections.Generic;
using Muneris;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class CoreTests
{
	/// <summary>
	/// The Unity scene name, such as "Map", which differs from the game's Scene value for it, such
	/// as Scene.MapSelection.
	/// </summary>
	static string Active { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

	/// <summary>
	/// Reads a private or inherited field by name; a wrong name throws MissingFieldException and a
	/// wrong T throws an invalid cast.
	/// </summary>
	static T F<T>(object o, string field) { return GameHost.Get<T>(o, field); }

	static void At(float x, float y, float z, Component c)
	{
		// The failure message carries the component's name and its actual local position.
		Assert.True(new Vector3(x, y, z) == c.transform.localPosition, c.name + " at " + c.transform.localPosition);
	}

	/// <summary>
	/// kv holds key and value in turns: Def("x", "OKButtonLabel", "Y") gives
	/// AttributeMap["OKButtonLabel"] = "Y". An odd count throws on the missing value.
	/// </summary>
	static Definition Def(string key, params string[] kv)
	{
		Definition d = new Definition(key);
		for (int i = 0; i < kv.Length; i += 2) d.AttributeMap[kv[i]] = kv[i + 1];
		return d;
	}

	static MessagePopup Prefab(PopupType type)
	{
		// The name holds the type's number, and the object is kept as a prefab rather than a live
		// scene object.
		MessagePopup p = GameHost.Build<MessagePopup>("Popup" + (int)type, true);
		p.gameObject.AddComponent<UIPanel>();
		GameHost.Set(p, "popupType", type);
		return p;
	}

	static void PopupScene(string scene, params PopupController[] prefabs)
	{
		// The callback runs when the scene has loaded but before OnLevelWasLoaded, so PopupRoot
		// already holds its prefab list when the game reacts to the load.
		GameHost.LoadScene(scene, () => GameHost.Build<PopupRoot>("PopupRoot").preloadPopupList = prefabs);
	}

	// Loads the scene, clicks Continue or Back there and returns where SceneManagerGD heads (Loading: nowhere).
	static Scene Go(string from, bool back, GamePlayMode mode = GamePlayMode.PVE)
	{
		GameHost.LoadScene(from);
		Manager.UserProfileManager.GetSelectedProfile().GameMode = mode;
		SceneManagerGD sm = Manager.SceneManager;
		// Resetting nextScene on every call keeps a value left by an earlier Go from leaking into
		// this result.
		GameHost.Set(sm, "nextScene", Scene.Loading);
		if (back) sm.OnClickBack(); else sm.OnClickContinue();
		// An exception thrown by the click fails the test here, before the stale nextScene can be
		// read.
		GameHost.ThrowCaught();
		return F<Scene>(sm, "nextScene");
	}

	[Fact]
	public void LoadingScreenFadesInOpensLoadingThenLoadsTheTargetAndFadesOut()
	{
		GameHost.Start();
		EngineHost.RunSeconds(0.5f);
		SceneManagerGD sm = Manager.SceneManager;
		GameObject plane = Manager.PanelManager.ScreenPlaneClone;
		UISprite fade = plane.GetComponent<UISprite>();
		Assert.False(plane.activeSelf);
		// The plane that carries the fade sprite turns active at once; the scene does not change
		// yet.
		sm.LoadSceneWithLoadingScreen(Scene.MapSelection);
		Assert.True(plane.activeSelf);
		// The newest Muneris request names the target scene.
		Assert.Equal("LoadAds MapSelection", MunerisSdk.Requests[MunerisSdk.Requests.Count - 1]);
		EngineHost.RunSeconds(0.5f);
		// Halfway through the fade-in the sprite's alpha is 0.5 and Title is still active.
		Assert.Equal(0.5f, fade.color.a, 3);
		Assert.Equal("Title", Active);
		EngineHost.RunSeconds(0.5f);
		// One second after the start the Loading scene is active and the plane still covers the
		// screen.
		Assert.Equal("Loading", Active);
		Assert.True(plane.activeSelf);
		EngineHost.RunSeconds(1f);
		// One more second fades the alpha back to 0 and hides the plane.
		Assert.Equal(0f, fade.color.a, 3);
		Assert.False(plane.activeSelf);
		// With Loading shown, LoadNextScene opens the pending target within one frame: "Map",
		// which is Scene.MapSelection, with the plane up again.
		sm.LoadNextScene();
		EngineHost.RunFrame();
		Assert.Equal("Map", Active);
		Assert.Equal(Scene.MapSelection, sm.CurrentScene);
		Assert.True(plane.activeSelf);
		// A second LoadNextScene leaves Map active and only lets the plane hide after a second.
		sm.LoadNextScene();
		EngineHost.RunSeconds(1f);
		Assert.Equal("Map", Active);
		Assert.False(plane.activeSelf);
		// With forceLoading off, the transition skips Loading and Title is active after a single
		// frame.
		sm.forceLoading = false;
		sm.LoadSceneWithLoadingScreen(Scene.Title);
		EngineHost.RunFrame();
		Assert.Equal("Title", Active);
		// A direct async load opens its own scene, not the last transition's.
		sm.LoadSceneAsync(Scene.Lobby);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal("Lobby", Active);
		GameHost.ThrowCaught();
	}

	[Fact]
	public void ContinueAndBackGoWhereEachSceneAndModeLead()
	{
		GameHost.Start();
		UserProfileManager upm = Manager.UserProfileManager;
		// Until isWatchedOpening is set, Continue on Profile leads to the selected hero's opening
		// scene; after that it leads to MapSelection.
		upm.SetSelectedHero("Hero2");
		Assert.Equal(Scene.OP_Hero2, Go("Profile", false));
		upm.SetSelectedHero("Hero3");
		Assert.Equal(Scene.OP_Hero3, Go("Profile", false));
		upm.GetSelectedProfile().isWatchedOpening = true;
		Assert.Equal(Scene.MapSelection, Go("Profile", false));
		Assert.Equal(Scene.UpgradeMenu, Go("Map", false, GamePlayMode.PVP));
		// After Continue on Map in PVP, the selected profile reads PVE again.
		Assert.Equal(GamePlayMode.PVE, upm.GetSelectedProfile().GameMode);
		Assert.Equal(Scene.SelectionMenu, Go("Upgrade", false));
		// Continue on Upgrade copies the selected hero, Hero3, into the PVP profile.
		Assert.Equal("Hero3", upm.PvpProfile.HeroKey);
		Assert.Equal(Scene.PlayGame, Go("SelectMenu", false));
		Assert.Equal(Scene.Lobby, Go("SelectMenu", false, GamePlayMode.PVP));
		Assert.Equal(Scene.MapSelection, Go("Ending", false));
		// Continue on Title sets no target, so the Loading seed comes back.
		Assert.Equal(Scene.Loading, Go("Title", false));

		Assert.Equal(Scene.Title, Go("Profile", true));
		Assert.Equal(Scene.UserProfile, Go("Map", true));
		// Back from Map also records MapSelection as the last scene.
		Assert.Equal(Scene.MapSelection, Manager.SceneManager.LastScene);
		Assert.Equal(Scene.MapSelection, Go("Lobby", true));
		Assert.Equal(Scene.MapSelection, Go("Upgrade", true));
		Assert.Equal(Scene.Lobby, Go("Upgrade", true, GamePlayMode.PVP));
		Assert.Equal(Scene.UpgradeMenu, Go("SelectMenu", true));
		Assert.Equal(Scene.Lobby, Go("SelectMenu", true, GamePlayMode.PVP));
		// With the network game already started, Back from SelectMenu in PVP leads to UpgradeMenu
		// instead of Lobby.
		Manager.NetworkEventManager.StartGameState = StartGameState.NetworkGameStart;
		Assert.Equal(Scene.UpgradeMenu, Go("SelectMenu", true, GamePlayMode.PVP));
		Assert.Equal(Scene.Title, Go("Options", true));
		// Back on InGame sets no target.
		Assert.Equal(Scene.Loading, Go("InGame", true));
	}

	[Fact]
	public void PanelsStackInFrontWithTheBackdropBehindTheTopOne()
	{
		GameHost.Start();
		PanelManager pm = Manager.PanelManager;
		Transform plane = pm.ScreenPlaneClone.transform;
		UIPanelGroup a = GameHost.Build<UIPanelGroup>("A"), b = GameHost.Build<UIPanelGroup>("B");
		a.Hide();
		b.Hide();
		// Key "A" gets b and then a; the show below brings up a, the later one, and leaves b
		// hidden.
		pm.AddPanel("A", b);
		pm.AddPanel("A", a);
		pm.AddPanel("B", b);
		pm.ShowPanel("A");
		Assert.True(a.gameObject.activeSelf);
		Assert.False(b.gameObject.activeSelf);
		// The first panel sits at z -5 with the backdrop plane at -4.5, just behind it; the second
		// stacks at -10 with the plane at -9.5.
		At(0, 0, -5, a);
		Assert.Equal(-4.5f, plane.position.z);
		Assert.True(plane.gameObject.activeSelf);
		pm.ShowPanel("B");
		At(0, 0, -10, b);
		Assert.Equal(-9.5f, plane.position.z);
		// ClosePanel hides b, yet the following CloseLastPanel still leaves a shown with the plane
		// back at -4.5.
		pm.ClosePanel("B");
		Assert.False(b.gameObject.activeSelf);
		pm.CloseLastPanel();
		Assert.True(a.gameObject.activeSelf);
		Assert.False(b.gameObject.activeSelf);
		At(0, 0, -5, a);
		Assert.Equal(-4.5f, plane.position.z);
		Assert.True(plane.gameObject.activeSelf);
		pm.CloseLastPanel();
		Assert.False(a.gameObject.activeSelf);
		Assert.False(plane.gameObject.activeSelf);
		// A third CloseLastPanel on the emptied stack must not throw; only showing an unknown key
		// throws.
		pm.CloseLastPanel();
		Assert.Throws<KeyNotFoundException>(() => pm.ShowPanel("C"));
	}

	[Fact]
	public void PopupStackAnimatesOneAtATimeAndHidesByTicketTypeOrLast()
	{
		GameHost.Start();
		PopupManager pm = Manager.PopupManager;
		PopupScene("Map", Prefab(PopupType.Massage), Prefab(PopupType.DungeonUnlock));
		List<PopupResponse> answers = new List<PopupResponse>();
		PopupController a = pm.ShowPopup(answers.Add, Def("1"));
		Assert.Equal(100, a.showTicket);
		// While a's show animation runs, a second show is refused with null.
		Assert.Null(pm.ShowPopup(answers.Add, Def("1")));
		EngineHost.RunSeconds(1f);
		PopupController b = pm.ShowPopup(PopupType.DungeonUnlock, answers.Add, null, Def("x", "OKButtonLabel", "Y", "CancelButtonLabel", "N"));
		// The tickets asserted in this test are 100, 901 and 102, then 900 and 901 after the scene
		// change.
		Assert.Equal(901, b.showTicket);
		At(0, 0, -10, b);
		Assert.Same(GameObject.Find("PopupRoot").transform, b.transform.parent);
		At(75, -168, 0, F<UIImageButton>(b, "okButton"));
		// OK and Cancel labels are given here, so the close button stays hidden.
		Assert.False(F<UIImageButton>(b, "closeButton").gameObject.activeSelf);
		EngineHost.RunSeconds(1f);
		Assert.Null(pm.ShowPopup(answers.Add, Def("2")));
		PopupController c = pm.ShowPopup(answers.Add, Def("1"));
		Assert.Equal(102, c.showTicket);
		EngineHost.RunSeconds(1f);
		Assert.Equal(3, pm.NumOfPopupOnTop());
		Assert.Same(b, pm.GetPopupByType(PopupType.DungeonUnlock));
		Assert.Same(c, pm.GetPopupByTicket(102));
		// The first force-hide finds the DungeonUnlock popup; the second finds none, and ticket
		// 901 stops resolving at once, although b is destroyed only after the next second.
		Assert.True(pm.ForceHidePopup(PopupType.DungeonUnlock));
		Assert.False(pm.ForceHidePopup(PopupType.DungeonUnlock));
		Assert.Null(pm.GetPopupByTicket(901));
		EngineHost.RunSeconds(1f);
		Assert.False(b);
		Assert.True(pm.HideLastPopup());
		Assert.Null(pm.GetPopupByTicket(102));
		Assert.Same(a, pm.GetPopupByType(PopupType.Massage));
		pm.HidePopup(100);
		EngineHost.RunSeconds(1f);
		Assert.False(pm.IsShowing);
		Assert.False(pm.HideLastPopup());
		// Hidden popups are destroyed, and answers stays empty: hiding through the manager never
		// calls the response handler.
		Assert.False(a || c);
		Assert.Empty(answers);

		PopupController d = pm.ShowPopup(answers.Add, Def("1"));
		// Loading another scene destroys d and empties the stack without any hide call.
		PopupScene("Upgrade", Prefab(PopupType.DungeonUnlock));
		Assert.False(d);
		Assert.False(pm.IsShowing);
		Assert.Equal(0, pm.NumOfPopupOnTop());
		Assert.Null(pm.ShowPopup(answers.Add, Def("1")));
		PopupController e = pm.ShowPopup(answers.Add, Def("9"));
		Assert.Equal(900, e.showTicket);
		EngineHost.RunSeconds(1f);
		// A popup that hides at once while another one's show runs leaves the lock to that show.
		GameHost.Set(e, "animationObject", null);
		// With e's animation removed, a new show starts; hiding 900 right away must not release
		// the lock, so the next show is still refused.
		Assert.Equal(901, pm.ShowPopup(answers.Add, Def("9")).showTicket);
		pm.HidePopup(900);
		Assert.Null(pm.ShowPopup(answers.Add, Def("9")));
		GameHost.LoadScene("Title");
		// Title holds no popup prefabs here, so even a typed show gives null.
		Assert.Null(pm.ShowPopup(PopupType.DungeonUnlock, null, null, Def("9")));
		GameHost.ThrowCaught();
	}

	[Fact]
	public void MessagePopupFillsFromTheMapAndItsButtonsAnswerTheHandler()
	{
		GameHost.Start();
		MessagePopup prefab = Prefab(PopupType.Massage);
		// The title label is moved under a TitleBar object, which gives TitleVisible a parent to
		// hide.
		GameObject bar = new GameObject("TitleBar");
		bar.transform.parent = prefab.transform;
		F<UILabel>(prefab, "title").transform.parent = bar.transform;
		PopupScene("Profile", prefab);
		List<PopupResponse> answers = new List<PopupResponse>();
		MessagePopup p = (MessagePopup)Manager.PopupManager.ShowPopup(answers.Add, Def("1", "PopupPosition", "10,20",
			"PopupIcon", "caution_title", "PopupIconPosition", "7,8", "Title", "T", "TitlePosition", "1,2",
			"Message", "M", "MessagePosition", "3,4", "MessageScale", "2,3", "MessageLineWidth", "300", "MessagePivot", "left",
			"Image", "img", "ImagePosition", "5,6", "ImageText", "IT", "ImageTextPosition", "9,9",
			"BannerVisible", "true", "Banner", "bn", "BannerText", "BT",
			"OKButtonLabel", "Yes", "CancelButtonLabel", "No", "CloseButtonVisible", "False"));
		TweenScaleWithBounce anim = F<TweenScaleWithBounce>(p, "animationObject");
		// The "10,20" position lands on the animation object at z -1; the icon also gets z -1,
		// labels and images -3, and buttons 0.
		At(10, 20, -1, anim);
		UISprite icon = F<UISprite>(p, "icon"), image = F<UISprite>(p, "image"), banner = F<UISprite>(p, "banner");
		UILabel title = F<UILabel>(p, "title"), message = F<UILabel>(p, "message");
		Assert.Equal("caution_title", icon.spriteName);
		At(7, 8, -1, icon);
		Assert.Equal("T", title.text);
		At(1, 2, -3, title);
		Assert.Equal("M", message.text);
		At(3, 4, -3, message);
		Assert.True(new Vector3(2, 3, 1) == message.transform.localScale);
		Assert.Equal(300, message.lineWidth);
		Assert.Equal(UIWidget.Pivot.Left, message.pivot);
		Assert.Equal("img", image.spriteName);
		Assert.True(image.enabled);
		At(5, 6, -3, image);
		Assert.Equal("IT", F<UILabel>(p, "imageText").text);
		At(9, 9, -3, F<UILabel>(p, "imageText"));
		Assert.Equal("bn", banner.spriteName);
		Assert.Equal("BT", F<UILabel>(p, "bannerText").text);
		Assert.Equal("Yes", F<UILabel>(p, "okButtonLabel").text);
		Assert.Equal("No", F<UILabel>(p, "cancelButtonLabel").text);
		// With both button labels given, OK sits at x 120 and Cancel at x -120.
		At(120, 0, 0, F<UIImageButton>(p, "okButton"));
		At(-120, 0, 0, F<UIImageButton>(p, "cancelButton"));
		Assert.True(F<UIImageButton>(p, "cancelButton").target.enabled);
		Assert.False(F<UIImageButton>(p, "closeButton").gameObject.activeSelf);
		// Presses during the one-second show animation are ignored.
		p.ConfirmPressed();
		Assert.Empty(answers);
		EngineHost.RunSeconds(1f);
		Assert.True(Vector3.one == anim.transform.localScale);
		// The close button is hidden by CloseButtonVisible False, so Close adds nothing.
		p.ClosePressed();
		Assert.Empty(answers);
		p.CancelPressed();
		Assert.Equal(new[] { PopupResponse.Cancel }, answers);
		// Cancel answers at once and ends IsShowing; the scale reaches zero and the object is
		// destroyed only after the hide animation.
		Assert.False(Manager.PopupManager.IsShowing);
		EngineHost.RunSeconds(1f);
		Assert.True(Vector3.zero == anim.transform.localScale);
		Assert.False(p);

		p = (MessagePopup)Manager.PopupManager.ShowPopup(answers.Add, Def("1", "TitleVisible", "false",
			"OKButtonLabel", "Go", "OKButtonVisible", "false", "CancelButtonVisible", "false"));
		EngineHost.RunSeconds(1f);
		Assert.False(F<UILabel>(p, "title").transform.parent.gameObject.activeSelf);
		Assert.False(F<UISprite>(p, "icon").enabled);
		Assert.False(F<UISprite>(p, "banner").enabled);
		Assert.False(F<UILabel>(p, "bannerText").enabled);
		Assert.False(F<UIImageButton>(p, "okButton").gameObject.activeSelf);
		// Hiding OK also blanks its label to a single space, even though "Go" was given.
		Assert.Equal(" ", F<UILabel>(p, "okButtonLabel").text);
		Assert.False(F<UIImageButton>(p, "cancelButton").gameObject.activeSelf);
		p.ConfirmPressed();
		p.CancelPressed();
		p.ClosePressed();
		// answers already holds the first popup's Cancel, so Close is the only answer these three
		// presses added.
		Assert.Equal(new[] { PopupResponse.Cancel, PopupResponse.Close }, answers);
		EngineHost.RunSeconds(1f);

		p = (MessagePopup)Manager.PopupManager.ShowPopup(answers.Add, Def("1", "OKButtonLabel", "Fine"));
		EngineHost.RunSeconds(1f);
		// With only an OK label, OK is centred at x 0 and Cancel's target is disabled.
		At(0, 0, 0, F<UIImageButton>(p, "okButton"));
		Assert.False(F<UIImageButton>(p, "cancelButton").target.enabled);
		p.ConfirmPressed();
		Assert.Equal(PopupResponse.Confirm, answers[2]);
		GameHost.ThrowCaught();
	}

	[Fact]
	public void SelectedProfileChangesAreSavedAndReadBackAfterAReload()
	{
		GameHost.Start();
		UserProfileManager upm = Manager.UserProfileManager;
		upm.SetSelectedHero("Hero2");
		UserProfile p = upm.GetSelectedProfile();
		// Selecting Hero2 gives that profile HEROSP05 as its first selected special.
		Assert.Equal("HEROSP05", p.SelectedSP[0]);
		p.Coins = 120;
		p.Gems = 7;
		p.CurrentDungeon = 2;
		p.isWatchedOpening = true;
		p.LevelProgress[2] = 3;
		p.UnitLevel["G01"] = 4;
		p.InGameItemQty["CI17_RevivePotion"] = 2;
		p.BeforeGameItemQty["CI09_LuckyPotion"] = 5;
		p.SummonArmy[4] = "G04";
		p.SaveUserProfile();
		// This change is never saved, so reloading must bring back 120.
		p.Coins = 999;
		// The PlayerPrefs file is read again from disk, so the values below come from the file and
		// not from memory.
		EngineHost.ReloadPlayerPrefs();
		p.ReloadUserProfile();
		Assert.Equal("Hero2", upm.GetSelectedHero());
		Assert.Equal(120, p.Coins);
		Assert.Equal(7, p.Gems);
		Assert.Equal(2, p.CurrentDungeon);
		Assert.True(p.isWatchedOpening);
		Assert.Equal(3, p.LevelProgress[2]);
		Assert.Equal(4, p.UnitLevel["G01"]);
		Assert.Equal(2, p.InGameItemQty["CI17_RevivePotion"]);
		Assert.Equal(5, p.BeforeGameItemQty["CI09_LuckyPotion"]);
		Assert.Equal("G04", p.SummonArmy[4]);
		// Another hero's new profile shares none of Hero2's saved values: no coins and G01 at
		// level 1.
		UserProfile hero1 = new UserProfile("Hero1", false);
		Assert.Equal(0, hero1.Coins);
		Assert.Equal(1, hero1.UnitLevel["G01"]);
	}
}
