// The start: plays Unity's part for the InitScene. It builds the Manager object that the game's
// prefab "Prefabs/Core/Manager" would hold, makes "InitScene" active, activates the Manager and
// runs frames so that Manager.Awake restores the first-run profiles and the Title scene loads.
using System;
using System.Linq;
using UnityEngine;

public static class InitScene
{
	/// <summary>The Manager object with every component that Manager looks up, inactive.</summary>
	public static GameObject BuildManager()
	{
		GameObject screenPlane = new GameObject("ScreenPlane");
		screenPlane.AddComponent<UISprite>();
		screenPlane.AddComponent<TweenAlpha>().enabled = false;
		EngineHost.MarkPrefab(screenPlane);

		GameObject manager = new GameObject("Manager");
		manager.SetActive(false);
		Localization localization = manager.AddComponent<Localization>();
		localization.languages = Enum.GetNames(typeof(GameLanguage))
			.Select(name => (TextAsset)Resources.Load("Localization/" + name, typeof(TextAsset))).ToArray();
		manager.AddComponent<GameConfiguration>();
		manager.AddComponent<LevelConfiguration>();
		manager.AddComponent<EnvUnitConfiguration>();
		manager.AddComponent<ArmyUnitConfiguration>();
		manager.AddComponent<SpecialAttackConfiguration>();
		manager.AddComponent<ItemConfiguration>();
		manager.AddComponent<DungeonConfiguration>();
		manager.AddComponent<PackageConfiguration>();
		manager.AddComponent<GiftConfiguration>();
		manager.AddComponent<TutorialConfiguration>();
		manager.AddComponent<AchievementConfiguration>();
		manager.AddComponent<PanelManager>().screenPlane = screenPlane;
		manager.AddComponent<PopupManager>();
		manager.AddComponent<UserProfileManager>();
		manager.AddComponent<DailyRewardManager>();
		manager.AddComponent<AchievementManager>();
		manager.AddComponent<VersionControl>();
		manager.AddComponent<MunerisController>();
		manager.AddComponent<NetworkEventManager>();
		manager.AddComponent<RequestManager>();
		manager.AddComponent<ResponseManager>();
		manager.AddComponent<FacebookWrapper>();
		manager.AddComponent<Manager>();
		return manager;
	}

	/// <summary>Makes InitScene active, activates the Manager and runs a second of frames.</summary>
	public static GameObject Start()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("InitScene");
		EngineHost.RunFrame();
		GameObject manager = BuildManager();
		manager.SetActive(true);
		EngineHost.RunSeconds(1f);
		return manager;
	}

	public static void Main(string[] args)
	{
		bool firstRun = !PlayerPrefs.HasKey("SelectedHero");
		Start();
		Console.WriteLine(firstRun ? "First run: default profiles Hero1 to Hero3 and game settings restored."
			: "Saved profiles found.");
		Console.WriteLine("Active scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Console.WriteLine("Selected hero: " + Manager.UserProfileManager.GetSelectedHero());
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		Console.WriteLine("Cookies: " + profile.Coins + ", gems: " + profile.Gems);
	}
}
