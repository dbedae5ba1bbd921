/*
 * Exercises popups and the shop end to end inside a hosted engine. Each test starts the game and
 * loads a scene whose popup root preloads prefabs built by Pop, then shows popups through the
 * popup manager or by clicking buttons and reads UI fields by name through F and Text. Purchases,
 * reward videos and logins go through SDK objects whose flags (NextPurchasePaid, RewardVideo,
 * SpecialSale, AcceptNextLogin, SessionValid) decide the outcome, while Requests and Posts record
 * what was asked. Saved reloads PlayerPrefs and the profile so that asserts check persisted
 * values. Waits of RunSeconds between popups let one popup finish opening or closing before the
 * next step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Muneris;
using Prime31;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ShopAndPopupTests
{
	/// <summary>
	/// F reads a field of any object by its name through GameHost.Get, so a misspelt name or wrong
	/// type is only caught when the test runs.
	/// </summary>
	static T F<T>(object o, string field) { return GameHost.Get<T>(o, field); }
	/// <summary>
	/// Expected texts are resolved through the loaded localization table, so they follow whatever
	/// language data is active rather than fixed strings.
	/// </summary>
	static string L(string key) { return Localization.instance.Get(key); }
	static string Text(object o, string field) { return F<UILabel>(o, field).text; }
	/// <summary>
	/// Me is looked up on every access instead of being cached, so it always follows the currently
	/// selected profile.
	/// </summary>
	static UserProfile Me { get { return Manager.UserProfileManager.GetSelectedProfile(); } }
	static PopupManager Pm { get { return Manager.PopupManager; } }

	/// <summary>
	/// Arguments alternate key and value: Def("15", "Title", "T") sets AttributeMap["Title"] = "T".
	/// An odd count reads past the end at kv[i + 1] and throws, and a repeated key keeps the later
	/// value.
	/// </summary>
	static Definition Def(string key, params string[] kv)
	{
		Definition d = new Definition(key);
		for (int i = 0; i < kv.Length; i += 2) d.AttributeMap[kv[i]] = kv[i + 1];
		return d;
	}

	/// <summary>
	/// Every prefab passed to a scene is built here, so each preloaded popup carries a UIPanel on
	/// its own object.
	/// </summary>
	static T Pop<T>() where T : PopupController
	{
		T p = GameHost.Build<T>(typeof(T).Name, true);
		p.gameObject.AddComponent<UIPanel>();
		return p;
	}

	// A scene holding the popup root with these prefabs; build adds more under an inactive root.
	static void Scene(string name, Action<Transform> build, params PopupController[] prefabs)
	{
		// The setup runs inside the scene-load callback.
		GameHost.LoadScene(name, () => {
			GameHost.Build<PopupRoot>("PopupRoot").preloadPopupList = prefabs;
			GameObject root = new GameObject("UI Root");
			root.SetActive(false);
			// Because the root is reactivated only after build returns, Awake and OnEnable of the
			// added objects run once they and any fields set by build are in place.
			if (build != null) build(root.transform);
			root.SetActive(true);
		});
		// One frame lets the load callback and the start-up code of the new objects run before the
		// caller inspects the scene.
		EngineHost.RunFrame();
		GameHost.ThrowCaught();
	}

	static void Saved()
	{
		// PlayerPrefs is reloaded from storage before the profile, so the profile rereads what was
		// actually saved and not only what was set in memory.
		EngineHost.ReloadPlayerPrefs();
		Me.ReloadUserProfile();
	}

	static DungeonPopup Dungeon(int id, List<PopupResponse> got)
	{
		// got.Add is the response callback, so one list collects the responses of several popups
		// within a test. The one-second wait lets the popup finish opening before it is pressed.
		DungeonPopup p = (DungeonPopup)Pm.ShowPopup(PopupType.Dungeon, got.Add, null, Manager.DungeonConfig.getDungeonSetting(id));
		EngineHost.RunSeconds(1f);
		return p;
	}

	[Fact]
	public void DungeonUnlockShowsThePriceFromTheDefinitionAndConfirmPaysIt()
	{
		GameHost.Start();
		Scene("Map", null, Pop<DungeonPopup>());
		Me.Coins = 2500;
		List<PopupResponse> got = new List<PopupResponse>();
		DungeonPopup p = Dungeon(2, got);
		Assert.Equal("2000", Text(p, "priceLabel"));
		Assert.Equal("cookie_big", F<UISprite>(p, "unitIcon").spriteName);
		Assert.Equal("icon_area2_on", F<UISprite>(p, "dungeonIcon").spriteName);
		Assert.Equal(L("txt_Dungeon2"), Text(p, "nameLabel"));
		Assert.Equal("Area 2", Text(p, "descriptionLabel"));
		Assert.Equal(L("txt_DungeonUnlocked2"), Text(p, "messageLabel"));
		Assert.True(F<UIEnhancedImageButton>(p, "buyButton").enabled);
		p.ConfirmPressed();
		Assert.Equal(new[] { PopupResponse.Confirm }, got);
		Saved();
		Assert.Equal(500, Me.Coins);
		Assert.True(Me.IsDungeonUnlocked(2));
		EngineHost.RunSeconds(1f);
		// This relies on Unity's bool conversion of objects, which turns false once the object has
		// been destroyed.
		Assert.False(p);
		Assert.False(Pm.IsShowing);
		GameHost.ThrowCaught();
	}

	[Fact]
	public void DungeonUnlockRefusesWhenShortPaysBackWhenTheBalanceFellAndOnlyConfirmsAnOpenArea()
	{
		GameHost.Start();
		Scene("Map", null, Pop<DungeonPopup>());
		List<PopupResponse> got = new List<PopupResponse>();
		Me.Gems = 5;
		DungeonPopup p = Dungeon(3, got);
		Assert.Equal("icon_gems", F<UISprite>(p, "unitIcon").spriteName);
		Assert.Equal("Not enough Gems.", Text(p, "messageLabel"));
		Assert.False(F<UIEnhancedImageButton>(p, "buyButton").enabled);
		p.ConfirmPressed();
		Assert.Equal(5, Me.Gems);
		Assert.False(Me.IsDungeonUnlocked(3));
		Assert.Equal(PopupResponse.Confirm, got[0]);
		EngineHost.RunSeconds(1f);

		Me.Coins = 2500;
		p = Dungeon(2, got);
		// Once the balance has dropped below the 2000 price after opening, the confirm must leave
		// the 1000 coins untouched and the area locked.
		Me.Coins = 1000;
		p.ConfirmPressed();
		Saved();
		Assert.Equal(1000, Me.Coins);
		Assert.False(Me.IsDungeonUnlocked(2));
		EngineHost.RunSeconds(1f);

		p = Dungeon(1, got);
		Assert.Equal(L("txt_DungeonUnlocked1"), Text(p, "messageLabel"));
		Assert.Equal(L("txt_OK"), Text(p, "buyButtonLabel"));
		Assert.False(F<UILabel>(p, "priceLabel").enabled);
		Assert.False(F<UISprite>(p, "unitIcon").enabled);
		p.ConfirmPressed();
		Assert.Equal(1000, Me.Coins);
		// Each of the three popups adds one response, all from confirm presses.
		Assert.Equal(3, got.Count);
		GameHost.ThrowCaught();
	}

	static ShopPackage Package(string key)
	{
		// Each standalone package also gets the bounce tween before it is configured from its key.
		ShopPackage p = GameHost.Build<ShopPackage>(key);
		p.gameObject.AddComponent<TweenScaleWithBounce>();
		p.SetupPackage(key);
		return p;
	}

	static void Buy(ShopPackage p)
	{
		// A purchase is started by sending OnPress(false), the release of a press, to the purchase
		// button's object.
		F<UIButtonEventDispatcher>(p, "purchaseBtn").gameObject.SendMessage("OnPress", false);
		GameHost.ThrowCaught();
	}

	[Fact]
	public void ShopPackageShowsItsConfigurationAndBuysThroughBillingOnlyWhenOnline()
	{
		GameHost.Start();
		Scene("Map", null, Pop<MessagePopup>());
		int gems = Me.Gems, coins = Me.Coins;
		ShopPackage gem = Package("gems_10");
		Assert.Equal("icon_gems", F<UISprite>(gem, "icon").spriteName);
		Assert.Equal("10", Text(gem, "qtyLabel"));
		Assert.Equal("$0.99", Text(gem, "priceLabel"));
		Buy(gem);
		Assert.Equal("Purchase gems_10", MunerisSdk.Requests.Last());
		Assert.Equal(gems, Me.Gems);
		// The paid flag is set before every buy that should pay out.
		MunerisSdk.NextPurchasePaid = true;
		Buy(gem);
		Saved();
		Assert.Equal(gems + 10, Me.Gems);
		Assert.Equal(coins, Me.Coins);

		ShopPackage cookie = Package("cookies_1000");
		Assert.Equal("cookie_big", F<UISprite>(cookie, "icon").spriteName);
		Assert.Equal("1000", Text(cookie, "qtyLabel"));
		MunerisSdk.NextPurchasePaid = true;
		Buy(cookie);
		// No Saved here, so this checks the in-memory coin balance right after the purchase.
		Assert.Equal(coins + 1000, Me.Coins);

		Application.internetReachability = NetworkReachability.NotReachable;
		// The request count is taken now so the assert below proves the offline buy asked the SDK
		// for nothing.
		int asked = MunerisSdk.Requests.Count;
		MunerisSdk.NextPurchasePaid = true;
		Buy(cookie);
		Assert.Equal(asked, MunerisSdk.Requests.Count);
		Assert.Equal(coins + 1000, Me.Coins);
		MessagePopup alert = (MessagePopup)Pm.GetPopupByType(PopupType.Massage);
		Assert.Equal(L("txt_ConnectionError"), Text(alert, "title"));
		Assert.Equal(L("txt_NoInternetAccessError"), Text(alert, "message"));
	}

	static void Installed(double hoursAgo)
	{
		// Install time is stored as a UTC tick-count string, so hoursAgo sets how far into the
		// limited-time period the shop finds itself.
		PlayerPrefs.SetString("InstallTime", DateTime.UtcNow.AddHours(-hoursAgo).Ticks.ToString());
	}

	static SpecialPackageSlot OpenShopSlot(double installedHoursAgo)
	{
		Installed(installedHoursAgo);
		EngineHost.RunSeconds(1f);
		// A fresh shop popup is shown on each call, so its slot is set up against the install time
		// just written.
		ShopPopup shop = (ShopPopup)Pm.ShowPopup(PopupType.Shop, null, null, null);
		EngineHost.RunFrame();
		return F<SpecialPackageSlot>(shop, "spPackageSlot");
	}

	[Fact]
	public void LimitedTimeSlotTakesThePackageStillInItsPeriodCountsDownAndDropsItWhenTimeRunsOut()
	{
		GameHost.Start();
		ShopPopup prefab = Pop<ShopPopup>();
		// The package template inside the shop prefab needs the same bounce tween that Package
		// adds to standalone packages.
		F<ShopPackage>(prefab, "shopPackage").gameObject.AddComponent<TweenScaleWithBounce>();
		Scene("Map", null, prefab);
		SpecialPackageSlot slot = OpenShopSlot(1);
		Assert.False(slot.gameObject.activeSelf);

		MunerisSdk.SpecialSale = true;
		slot = OpenShopSlot(1);
		ShopPackage pkg = slot.GetComponentInChildren<ShopPackage>(true);
		Assert.Equal("50", Text(pkg, "qtyLabel"));
		Assert.Equal("$1.99", Text(pkg, "priceLabel"));
		Assert.Equal("1 Days", slot.timeLeft.text);
		Assert.True(pkg.gameObject.activeInHierarchy);

		slot = OpenShopSlot(100);
		pkg = slot.GetComponentInChildren<ShopPackage>(true);
		Assert.Equal("100", Text(pkg, "qtyLabel"));
		Assert.Equal("2 Days", slot.timeLeft.text);
		MunerisSdk.NextPurchasePaid = true;
		int gems = Me.Gems, coins = Me.Coins;
		Buy(pkg);
		Assert.Equal(gems + 100, Me.Gems);
		Assert.Equal(coins + 10000, Me.Coins);

		// 48 - 1/3600 hours places the install one second short of 48 hours, so the countdown
		// shows its final second as 0:0:0.
		slot = OpenShopSlot(48 - 1 / 3600.0);
		pkg = slot.GetComponentInChildren<ShopPackage>(true);
		Assert.Equal("0:0:0", slot.timeLeft.text);
		// The install time is measured against the real clock, so the test sleeps 1.1 s of wall
		// time to pass that last second. It then runs 1.5 s of engine time so the slot removes the
		// package and hides its timer.
		System.Threading.Thread.Sleep(1100);
		EngineHost.RunSeconds(1.5f);
		Assert.False(pkg);
		Assert.False(slot.timeLeft.gameObject.activeSelf);
		slot = OpenShopSlot(200);
		Assert.False(slot.gameObject.activeSelf);
		GameHost.ThrowCaught();
	}

	// The regular gem packages of the data, each with its icon, quantity and price.
	static void ListsGemPackages(PopupController shop)
	{
		// Each package is rendered as "icon qty price", so the expected array also checks the
		// order in the table and that no other package is listed.
		Func<ShopPackage, string> shown = p => F<UISprite>(p, "icon").spriteName + " " + Text(p, "qtyLabel") + " " + Text(p, "priceLabel");
		Assert.Equal(new[] { "icon_gems 10 $0.99", "icon_gems 60 $4.99" }, F<UITable>(shop, "packageTable").GetComponentsInChildren<ShopPackage>().Select(shown));
	}

	static BuyButton BuyBtn(Transform root, BuyUnit unit)
	{
		BuyButton b = GameHost.Build<BuyButton>("Buy" + unit, false, root);
		GameHost.Set(b, "buyUnit", unit);
		GameHost.Set(b, "popupType", PopupType.Shop);
		// The "Add" child is the object whose active state the test reads as the button's plus
		// sign.
		new GameObject("Add").transform.parent = b.transform;
		return b;
	}

	[Fact]
	public void BuyButtonShowsItsPlusAndOpensTheShopOnlyForGemsWithARewardVideo()
	{
		GameHost.Start();
		BuyButton gems = null, coins = null;
		Scene("Map", r => gems = BuyBtn(r, BuyUnit.Gems), Pop<ShopPopup>());
		Assert.False(gems.transform.Find("Add").gameObject.activeSelf);
		GameHost.Click(gems);
		Assert.False(Pm.IsShowing);
		MunerisSdk.RewardVideo = true;
		// The scene is loaded again after RewardVideo is set, so both buttons are created with the
		// flag already on.
		Scene("Map", r => { gems = BuyBtn(r, BuyUnit.Gems); coins = BuyBtn(r, BuyUnit.Coins); }, Pop<ShopPopup>());
		Assert.False(coins.transform.Find("Add").gameObject.activeSelf);
		GameHost.Click(coins);
		Assert.False(Pm.IsShowing);
		Assert.True(gems.transform.Find("Add").gameObject.activeSelf);
		GameHost.Click(gems);
		ShopPopup shop = (ShopPopup)Pm.GetPopupByType(PopupType.Shop);
		ListsGemPackages(shop);
		Assert.True(F<GameObject>(shop, "freeCoinsPrefab").activeSelf);
		Assert.False(F<GameObject>(shop, "otherOfferPrefab").activeSelf);
		EngineHost.RunSeconds(1f);
		shop.FreeGemPressed();
		Assert.Equal("LoadRewardVideo", MunerisSdk.Requests.Last());
		Assert.False(Pm.IsShowing);
		GameHost.ThrowCaught();
	}

	static TransferPopup TransferPrefab()
	{
		TransferPopup p = Pop<TransferPopup>();
		foreach (string f in new[] { "transferCookieEffect", "transferGemEffect" })
		{
			F<UILabel>(p, f).gameObject.AddComponent<TweenPosition>();
			F<UILabel>(p, f).gameObject.AddComponent<TweenColor>();
		}
		return p;
	}

	[Fact]
	public void TransferMovesGemsToCookiesGreysWhatCannotPayAndGetGemsOpensTheShopAfterItCloses()
	{
		GameHost.Start();
		TransferButton button = null;
		Scene("Map", r => {
			button = GameHost.Build<TransferButton>("Transfer", false, r);
			GameHost.Set(GameHost.Build<SoundControl>("Sound", false, r), "CommonSFXList", new AudioClip[0]);
		}, TransferPrefab(), Pop<ShopPopup>());
		Me.Gems = 12;
		Me.Coins = 0;
		GameHost.Click(button);
		TransferPopup p = (TransferPopup)Pm.GetPopupByType(PopupType.Transfer);
		Func<string, Color> color = f => F<UIImageButton>(p, f).target.color;
		Assert.Equal("12", Text(p, "currentGems"));
		Assert.Equal(Color.white, color("x10Button"));
		EngineHost.RunSeconds(1f);
		Action<string> press = m => { p.gameObject.SendMessage(m); GameHost.ThrowCaught(); };
		press("TransferX10Pressed");
		Assert.Equal(2, Me.Gems);
		Assert.Equal(1000, Me.Coins);
		Assert.Equal("1000", Text(p, "currentCookie"));
		Assert.Equal("+ 1000", Text(p, "transferCookieEffect"));
		Assert.Equal(Color.gray, color("x10Button"));
		Assert.Equal(Color.white, color("okButton"));
		press("TransferX10Pressed");
		Assert.Equal(2, Me.Gems);
		press("TransferPressed");
		press("TransferPressed");
		Assert.Equal("x 1", Text(p, "transferGem"));
		Assert.Equal(Color.gray, color("okButton"));
		Assert.Equal(Color.gray, F<UILabel>(p, "okButtonLabel").color);
		press("TransferPressed");
		Saved();
		Assert.Equal(0, Me.Gems);
		Assert.Equal(1200, Me.Coins);

		// The shop is not yet open right after Get gems is pressed. It appears only once the
		// transfer popup has spent its second closing.
		press("GetGemsPressed");
		Assert.Null(Pm.GetPopupByType(PopupType.Shop));
		EngineHost.RunSeconds(1f);
		Assert.False(p);
		ListsGemPackages(Pm.GetPopupByType(PopupType.Shop));
		GameHost.ThrowCaught();
	}

	[Fact]
	public void BannerPopupTakesImageAndButtonsFromTheMapAndConfirmOpensTheBannerLink()
	{
		GameHost.Start();
		BannerPopup prefab = Pop<BannerPopup>();
		GameHost.Set(prefab, "popupType", PopupType.Banner);
		TitleEventListener title = null;
		Scene("Title", r => {
			title = GameHost.Build<TitleEventListener>("Title", false, r);
			F<GameObject>(title, "advBt").AddComponent<UIButtonEventDispatcher>();
		}, prefab);
		// The banner URL placed in the map here is the one confirm must open.
		MunerisSdk.Banner[MunerisController.KEY_BANNER_URL] = "market://details?id=banner";
		MunerisSdk.Banner[MunerisController.KEY_BANNER_IMG_URL] = "http://cdn.example/b.jpg";
		GameHost.Click(F<GameObject>(title, "advBt").transform);
		BannerPopup p = (BannerPopup)Pm.GetPopupByType(PopupType.Banner);
		Assert.Equal(" ", Text(p, "title"));
		Assert.True(F<UIImageButton>(p, "closeButton").gameObject.activeSelf);
		Assert.False(F<UIImageButton>(p, "cancelButton").target.enabled);
		Assert.Equal(" ", Text(p, "cancelButtonLabel"));
		EngineHost.RunSeconds(1f);
		p.ConfirmPressed();
		Assert.Equal(new[] { "market://details?id=banner" }, Application.OpenedUrls);
		EngineHost.RunSeconds(1f);

		List<PopupResponse> got = new List<PopupResponse>();
		// This overload takes no PopupType; with definition key 15 the cast shows a BannerPopup
		// comes back.
		p = (BannerPopup)Pm.ShowPopup(got.Add, Def("15", "CloseButtonVisible", "False"));
		Assert.False(F<UIImageButton>(p, "closeButton").gameObject.activeSelf);
		EngineHost.RunSeconds(1f);
		p.ClosePressed();
		// Pressing the hidden close button reports nothing, so the only response in got comes from
		// the cancel press that follows.
		Assert.Empty(got);
		p.CancelPressed();
		EngineHost.RunSeconds(1f);

		p = (BannerPopup)Pm.ShowPopup(PopupType.Banner, got.Add, null, Def("15", "Title", "T", "Message", "M", "OKButtonLabel", "Buy", "CancelButtonLabel", "No"));
		Assert.Equal("T", Text(p, "title"));
		Assert.Equal("M", Text(p, "message"));
		Assert.Equal("Buy", Text(p, "okButtonLabel"));
		Assert.Equal("No", Text(p, "cancelButtonLabel"));
		// Vector3 == uses Unity's approximate comparison, so the expected button position is
		// matched within float tolerance.
		Assert.True(new Vector3(75, -168, 0) == F<UIImageButton>(p, "okButton").transform.localPosition);
		Assert.False(F<UIImageButton>(p, "closeButton").gameObject.activeSelf);
		Assert.Equal(new[] { PopupResponse.Cancel }, got);
		// Only the first banner's confirm opened a URL; cancelling the second did not.
		Assert.Single(Application.OpenedUrls);
		GameHost.ThrowCaught();
	}

	// The lobby the Facebook buttons point at, kept asleep.
	static T FbButton<T>(Transform root) where T : Component
	{
		T b = GameHost.Build<T>(typeof(T).Name, false, root);
		Lobby lobby = F<Lobby>(b, "lobby");
		lobby.gameObject.SetActive(false);
		// showLobby starts true so the buttons behave as though the lobby is shown; the invite
		// test switches it off to check the opposite.
		lobby.showLobby = true;
		return b;
	}

	[Fact]
	public void FacebookLoginGoesThroughSignInHidesOnceASessionExistsAndAFailedLoginRestoresIt()
	{
		GameHost.Start();
		LoginFacebookButton login = null;
		InviteFriendButton invite = null;
		Action<Transform> build = r => { login = FbButton<LoginFacebookButton>(r); invite = FbButton<InviteFriendButton>(r); };
		Scene("Lobby", build, Pop<MessagePopup>());
		GameObject msg = F<GameObject>(login, "fbMessageObject");
		UILabel label = F<UILabel>(login, "labelText");
		Assert.Equal(L("txt_LoginFacebook"), label.text);
		Assert.True(msg.activeSelf);
		Assert.False(invite.gameObject.activeSelf);
		// Clearing the message and label first makes the asserts below prove that the failed login
		// sets them back.
		msg.SetActive(false);
		label.text = "";
		GameHost.Click(login);
		EngineHost.RunFrame();
		Assert.Equal(L("txt_LoginFacebook"), label.text);
		Assert.True(msg.activeSelf);
		Assert.True(login.gameObject.activeSelf);
		FacebookSdk.AcceptNextLogin = true;
		GameHost.Click(login);
		EngineHost.RunFrame();
		Assert.False(login.gameObject.activeSelf);
		Assert.False(msg.activeSelf);

		Scene("Lobby", build, Pop<MessagePopup>());
		Assert.False(login.gameObject.activeSelf);
		Assert.False(F<GameObject>(login, "fbMessageObject").activeSelf);
		Assert.Equal(L("txt_InviteFriend"), Text(invite, "labelText"));
		GameHost.ThrowCaught();
	}

	[Fact]
	public void InviteSendsTheRequestWithASessionAndOffersLoginThroughAPopupWithout()
	{
		GameHost.Start();
		FacebookSdk.AcceptNextLogin = true;
		Manager.FacebookWrapper.LoginWithRequestedPermissions(new string[0]);
		InviteFriendButton invite = null;
		Scene("Lobby", r => invite = FbButton<InviteFriendButton>(r), Pop<MessagePopup>());
		Lobby lobby = F<Lobby>(invite, "lobby");
		lobby.showLobby = false;
		GameHost.Click(invite);
		Assert.Empty(FacebookSdk.Posts);
		lobby.showLobby = true;
		GameHost.Click(invite);
		Assert.Equal(new[] { "apprequest" }, FacebookSdk.Posts);

		FacebookSdk.SessionValid = false;
		GameHost.Click(invite);
		Assert.Single(FacebookSdk.Posts);
		MessagePopup p = (MessagePopup)Pm.GetPopupByType(PopupType.Massage);
		Assert.Equal(L("txt_Facebook"), Text(p, "title"));
		Assert.Equal(L("txt_FBConnectFail"), Text(p, "message"));
		Assert.Equal(L("txt_Login"), Text(p, "okButtonLabel"));
		EngineHost.RunSeconds(1f);
		p.ConfirmPressed();
		Assert.True(invite.gameObject.activeSelf);
		EngineHost.RunFrame();
		// The button is still active right after confirm and is hidden only once the next frame
		// has run.
		Assert.False(invite.gameObject.activeSelf);
		GameHost.ThrowCaught();
	}

	[Fact]
	public void TutorialDialogStepsThroughTheSectionAndClosesAfterTheLast()
	{
		GameHost.Start();
		Scene("Map", null, Pop<DialogPopup>());
		Manager.UserProfileManager.SetSelectedHero("Hero2");
		List<PopupResponse> got = new List<PopupResponse>();
		DialogPopup p = (DialogPopup)Pm.ShowPopup(got.Add, Def("3", "tutorialType", "0", "Section", "1"));
		TweenPosition box = F<TweenPosition>(p, "dialogBox");
		UIImageButton next = F<UIImageButton>(p, "nextButton");
		UILabel message = F<UILabel>(p, "message");
		Assert.True(new Vector3(1280, -200, 0) == box.from);
		Assert.False(next.gameObject.activeSelf);
		Assert.False(message.enabled);
		EngineHost.RunSeconds(0.5f);
		Assert.True(new Vector3(0, -200, 0) == box.transform.localPosition);
		Assert.Equal("face_normal", F<UISprite>(p, "tutorSprite").spriteName);
		Assert.Equal("Welcome, Leen! Let's learn to fight.", message.text);
		Assert.Equal("Next", Text(p, "nextButtonLabel"));
		Assert.True(next.gameObject.activeSelf && next.target.enabled);
		Action press = () => { p.gameObject.SendMessage("NextPressed"); GameHost.ThrowCaught(); };
		press();
		Assert.Equal("Battle2", p.tutorialName);
		Assert.Equal("face_smile", F<UISprite>(p, "tutorSprite").spriteName);
		Assert.Equal(L("txt_Tutorial2"), message.text);
		press();
		Assert.False(next.gameObject.activeSelf);
		EngineHost.RunSeconds(0.5f);
		Assert.True(new Vector3(200, 100, 0) == box.transform.localPosition);
		Assert.Equal(L("txt_Tutorial3"), message.text);
		Assert.False(next.gameObject.activeSelf);
		// The two advancing presses each report Confirm; the final press adds Close as the third
		// response.
		Assert.Equal(new[] { PopupResponse.Confirm, PopupResponse.Confirm }, got);
		press();
		Assert.Equal(PopupResponse.Close, got[2]);
		Assert.False(Pm.IsShowing);
		EngineHost.RunFrame();
		Assert.False(p);
		GameHost.ThrowCaught();
	}
}
