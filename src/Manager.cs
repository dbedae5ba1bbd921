/*
 * Holds one persistent Manager object and exposes the game's shared services through static
 * properties. Each property caches its service in a static field. On first use, or once the cached
 * object is gone, it calls LoadManager to find the Manager object by name or instantiate it from a
 * Resources prefab. It then looks the service component up on that object or its children, or adds
 * a new one. Awake sets the instance, caches configuration components, seeds default profiles and
 * opens the title scene when woken in InitScene, and keeps the object across scene loads. The
 * class also records the install moment in PlayerPrefs and reports a version string per store.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

using ExitGames.Client.Photon.LoadBalancing;

public class Manager : MonoBehaviour
{
    #region instances
    /// <summary>
    /// Set by Awake or LoadManager; the lazy properties dereference it, so LoadManager must run
    /// before they use it.
    /// </summary>
    private static Manager instance;
    private static AudioManager audioManager;
    private static SceneManagerGD sceneManager;
    private static PanelManager panelManager;
    private static PopupManager popupManager;
    private static UserProfileManager userProfileMgr;
    private static DailyRewardManager dailyRewardManager;
    private static AchievementManager achManager;
    private static AchievementConfiguration achConfig;
    private static VersionControl versionControl;
    private static GameConfiguration gameConfig;
    private static LevelConfiguration levelConfig;

    private static EnvUnitConfiguration envUnitConfig;
    private static ArmyUnitConfiguration armyUnitConfig; 
    private static SpecialAttackConfiguration spConfig;

    private static ItemConfiguration itemConfig;

    private static DungeonConfiguration dungeonConfig;
    private static PackageConfiguration packageConfig;
    private static GiftConfiguration giftConfig;
    private static TutorialConfiguration tutorialConfig;

    private static UpgradeManager upgradeManager;

    private static PhotonNetworkManager photonNetworkManager;
    private static NetworkEventManager networkEventManager;

    private static RequestManager requestManager;
    private static ResponseManager responseManager;

    private static FacebookWrapper facebookWrapper;

    #endregion


    public const string FB_APP_ID = "YOUR_FACEBOOK_APP_ID";

    #region Build Version
    static string version_google = "v1.3.0 (G)";
    static string version_amazon = "v1.0.8 (A)";
    static string version_itunes = "v1.3.0 (I)";
    /// <summary>
    /// Compared against Store names in Version, so it must match one exactly, case included.
    /// </summary>
    public static string CurrentStore = "Google";

    /// <summary>
    /// Its names are the values CurrentStore is compared with.
    /// </summary>
    public enum Store
    {
        ITunes,
        Google,
        Amazon
    }
    #endregion

    #region initialization
    void Start()
    {
    }

    /// <summary>
    /// On first read, stores the current UTC time in ticks as a string under the InstallTime key.
    /// Later reads return that stored value, so it marks the first access, not the call time.
    /// </summary>
    public static string InstallTime
    {
        get
        {
            string time;
            if (PlayerPrefs.HasKey("InstallTime"))
            {
                time = PlayerPrefs.GetString("InstallTime");
            }
            else
            {
                time = DateTime.Now.ToUniversalTime().Ticks.ToString();
                PlayerPrefs.SetString("InstallTime", time);
            }

            return time;
        }
    }

    /// <summary>
    /// Elapsed time since the stored install moment. Both values are UTC ticks of 100 nanoseconds,
    /// so a difference of 864,000,000,000 ticks gives exactly one day. Reading it also creates the
    /// install record if missing.
    /// </summary>
    public static TimeSpan InstalledTimeSpan
    {
        get
        {
            long nowTicks = DateTime.Now.ToUniversalTime().Ticks;
            long installTicks = long.Parse(Manager.InstallTime);
            return new TimeSpan(nowTicks - installTicks);
        }
    }

    /// <summary>
    /// The ITunes and Google names select their own versions; any other CurrentStore value, Amazon
    /// or an unrecognised string alike, returns the Amazon one.
    /// </summary>
    public static string Version
    {
        get
        {
            if (CurrentStore == Enum.GetName(typeof(Store), Store.ITunes))
            {
                return version_itunes;
            }
            else if (CurrentStore == Enum.GetName(typeof(Store), Store.Google))
            {
                return version_google;
            }

            return version_amazon;
        }
    }

    /// <summary>
    /// Audio is added as a new component on first use rather than looked up. Unity's overloaded
    /// null check also treats a destroyed component as null, so a destroyed one is replaced.
    /// </summary>
    public static AudioManager Audio
    {
        get
        {
            if (audioManager == null)
            {
                LoadManager();
                audioManager = instance.gameObject.AddComponent<AudioManager>();
            }
            return audioManager;
        }
    }

    public static SceneManagerGD SceneManager
    {
        get
        {
            if (sceneManager == null)
            {
                LoadManager();
                sceneManager = instance.gameObject.AddComponent<SceneManagerGD>();
            }
            return sceneManager;
        }
    }

    /// <summary>
    /// Looked up only on the Manager object itself, not its children. On a miss the field stays
    /// null and every access searches again.
    /// </summary>
    public static PanelManager PanelManager
    {
        get
        {
            if (panelManager == null)
            {
                LoadManager();
                panelManager = instance.gameObject.GetComponent<PanelManager>();
            }
            return panelManager;
        }
    }

    public static PopupManager PopupManager
    {
        get
        {
            if (popupManager == null)
            {
                LoadManager();
                popupManager = instance.gameObject.GetComponent<PopupManager>();
            }
            return popupManager;
        }
    }

    /// <summary>
    /// Not cached here; every call returns the controller's own Instance.
    /// </summary>
    public static MunerisController MunerisWrapper
    {
        get { return MunerisController.Instance; }
    }

    /// <summary>
    /// Searches the Manager object and its children; as with the other lookups below, a miss leaves
    /// the field null and is retried on the next access.
    /// </summary>
    public static UserProfileManager UserProfileManager
    {
        get
        {
            if (userProfileMgr == null)
            {
                LoadManager();
                userProfileMgr = instance.gameObject.GetComponentInChildren<UserProfileManager>();
            }
            return userProfileMgr;
        }
    }

    public static DailyRewardManager DailyRewardManager
    {
        get
        {
            if (dailyRewardManager == null)
            {
                LoadManager();
                dailyRewardManager = instance.gameObject.GetComponentInChildren<DailyRewardManager>();
            }
            return dailyRewardManager;
        }
    }

    public static AchievementManager AchManager
    {
        get
        {
            if (achManager == null)
            {
                LoadManager();
                achManager = instance.gameObject.GetComponentInChildren<AchievementManager>();
            }
            return achManager;
        }
    }


    public static AchievementConfiguration AchConfig
    {
        get
        {
            if (achConfig == null)
            {
                LoadManager();
                achConfig = instance.gameObject.GetComponentInChildren<AchievementConfiguration>();
            }
            return achConfig;
        }
    }

    public static VersionControl VersionControl
    {
        get
        {
            if (versionControl == null)
            {
                LoadManager();
                versionControl = instance.gameObject.GetComponentInChildren<VersionControl>();
            }
            return versionControl;
        }
    }

    public static GameConfiguration GameConfig
    {
        get
        {
            if (gameConfig == null)
            {
                LoadManager();
                gameConfig = instance.gameObject.GetComponentInChildren<GameConfiguration>();
            }
            return gameConfig;
        }
    }

    public static LevelConfiguration LevelConfig
    {
        get
        {
            if (levelConfig == null)
            {
                LoadManager();
                levelConfig = instance.gameObject.GetComponentInChildren<LevelConfiguration>();
            }
            return levelConfig;
        }
    }

    public static EnvUnitConfiguration EnvUnitConfig
    {
        get
        {
            if (envUnitConfig == null)
            {
                LoadManager();
                envUnitConfig = instance.gameObject.GetComponentInChildren<EnvUnitConfiguration>();
            }
            return envUnitConfig;
        }
    }

    public static ArmyUnitConfiguration ArmyUnitConfig
    {
        get
        {
            if (armyUnitConfig == null)
            {
                LoadManager();
                armyUnitConfig = instance.gameObject.GetComponentInChildren<ArmyUnitConfiguration>();
            }
            return armyUnitConfig;
        }
    }

    public static SpecialAttackConfiguration SpConfig
    {
        get
        {
            if (spConfig == null)
            {
                LoadManager();
                spConfig = instance.gameObject.GetComponentInChildren<SpecialAttackConfiguration>();
            }
            return spConfig;
        }
    }

    public static ItemConfiguration ItemConfig
    {
        get
        {
            if (itemConfig == null)
            {
                LoadManager();
                itemConfig = instance.gameObject.GetComponentInChildren<ItemConfiguration>();
            }
            return itemConfig;
        }
    }

    public static DungeonConfiguration DungeonConfig
    {
        get
        {
            if (dungeonConfig == null)
            {
                LoadManager();
                dungeonConfig = instance.gameObject.GetComponentInChildren<DungeonConfiguration>();
            }
            return dungeonConfig;
        }
    }

    public static PackageConfiguration PackageConfig
    {
        get
        {
            if (packageConfig == null)
            {
                LoadManager();
                packageConfig = instance.gameObject.GetComponentInChildren<PackageConfiguration>();
            }
            return packageConfig;
        }
    }

    public static GiftConfiguration GiftConfig
    {
        get
        {
            if (giftConfig == null)
            {
                LoadManager();
                giftConfig = instance.gameObject.GetComponentInChildren<GiftConfiguration>();
            }
            return giftConfig;
        }
    }

    public static TutorialConfiguration TutorialConfig
    {
        get
        {
            if (tutorialConfig == null)
            {
                LoadManager();
                tutorialConfig = instance.gameObject.GetComponentInChildren<TutorialConfiguration>();
            }
            return tutorialConfig;
        }
    }

    /// <summary>
    /// Added as a component on first use, like Audio and SceneManager.
    /// </summary>
    public static UpgradeManager UpgradeManager
    {
        get
        {
            if (upgradeManager == null)
            {
                LoadManager();
                upgradeManager = instance.gameObject.AddComponent<UpgradeManager>();
            }
            return upgradeManager;
        }
    }

    /// <summary>
    /// Constructed directly without LoadManager, so it does not depend on the Manager object; the
    /// static field keeps that one instance.
    /// </summary>
    public static PhotonNetworkManager PhotonNetworkManager
    {
        get
        {
            if (photonNetworkManager == null)
            {
                photonNetworkManager = new PhotonNetworkManager();
            }
            return photonNetworkManager;
        }
    }

    public static NetworkEventManager NetworkEventManager
    {
        get
        {
            if (networkEventManager == null)
            {
                LoadManager();
                networkEventManager = instance.gameObject.GetComponentInChildren<NetworkEventManager>();
            }
            return networkEventManager;
        }
    }

    public static RequestManager RequestManager
    {
        get
        {
            if (requestManager == null)
            {
                LoadManager();
                requestManager = instance.gameObject.GetComponentInChildren<RequestManager>();
            }
            return requestManager;
        }
    }

    public static ResponseManager ResponseManager
    {
        get
        {
            if (responseManager == null)
            {
                LoadManager();
                responseManager = instance.gameObject.GetComponentInChildren<ResponseManager>();
            }
            return responseManager;
        }
    }

    /// <summary>
    /// Init runs with FB_APP_ID only when the wrapper is first found and cached; later accesses
    /// reuse the initialised wrapper.
    /// </summary>
    public static FacebookWrapper FacebookWrapper
    {
        get
        {

            if (facebookWrapper == null)
            {
                LoadManager();
                facebookWrapper = instance.gameObject.GetComponentInChildren<FacebookWrapper>();
                facebookWrapper.Init(FB_APP_ID);
            }
            return facebookWrapper;
        }
    }

    /// <summary>
    /// Resolves instance: it keeps an existing one, else finds a scene object named Manager, else
    /// instantiates Prefabs/Core/Manager from Resources. Instantiating wakes the new Manager, whose
    /// Awake also sets instance, before the GetComponent assignment here.
    /// </summary>
    public static void LoadManager()
    {
        if (instance == null)
        {
            GameObject managerObject = GameObject.Find("Manager");
            if (managerObject == null)
            {
                managerObject = (GameObject)Instantiate(Resources.Load("Prefabs/Core/Manager", typeof(GameObject)));
                instance = managerObject.GetComponent<Manager>();
            }
            else
            {
                instance = managerObject.GetComponent<Manager>();
            }
        }
    }
    #endregion

    #region Event
    /// <summary>
    /// Claims instance unconditionally and eagerly caches seven configuration components, so those
    /// properties skip LoadManager afterwards.
    /// </summary>
    private void Awake()
    {
        instance = this;
        gameConfig = instance.gameObject.GetComponentInChildren<GameConfiguration>();
        levelConfig = instance.gameObject.GetComponentInChildren<LevelConfiguration>();

        envUnitConfig = instance.gameObject.GetComponentInChildren<EnvUnitConfiguration>();
        armyUnitConfig = instance.gameObject.GetComponentInChildren<ArmyUnitConfiguration>();

        spConfig = instance.gameObject.GetComponentInChildren<SpecialAttackConfiguration>();

        itemConfig = instance.gameObject.GetComponentInChildren<ItemConfiguration>();

        dungeonConfig = instance.gameObject.GetComponentInChildren<DungeonConfiguration>();

        // Only in InitScene: lets the app run in background, seeds three hero profiles and the
        // game config when no SelectedHero key exists, then loads the title scene.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("InitScene"))
        {
            Application.runInBackground = true;
            if (!PlayerPrefs.HasKey("SelectedHero"))
            {
                UserProfileManager.RestoreDefaultProfile("Hero1");
                UserProfileManager.RestoreDefaultProfile("Hero2");
                UserProfileManager.RestoreDefaultProfile("Hero3");
                UserProfileManager.RestoreGameConfig();
            }
            SceneManager.LoadScene(Scene.Title);
        }

        Debug.Log(DateTime.Now.ToString("MM/dd/yyyy"));

        // Keeps the Manager object and its components alive across scene loads, so the cached
        // static references stay valid.
        DontDestroyOnLoad(this);

        // Reading InstallTime here records the install moment on first launch. The stored ticks
        // are UTC; new DateTime gives them unspecified kind, which ToLocalTime converts as UTC.
        string installTime = InstallTime;
        Debug.Log("Manager - string installTime:" + installTime);
        DateTime installDate = new DateTime(long.Parse(installTime));
        Debug.Log("Manager - DateTime installTime:" + installDate.ToLocalTime().ToShortDateString() + ":" + installDate.ToLocalTime().ToShortTimeString());
    }

    /// <summary>
    /// Debug language picker: a label with the current language, then one 20-pixel button per
    /// language starting at y=30 (the third at y=70). Pressing one switches Localization's current
    /// language.
    /// </summary>
    public void OnGUI2()
    {
        GUI.Label(new Rect(10, 10, 90, 20), Localization.instance.currentLanguage);
        for (int i = 0; i < Localization.instance.languages.Length; ++i)
        {
            if (GUI.Button(new Rect(10, 30 + (i * 20), 90, 20), Localization.instance.languages[i].name))
            {
                Localization.instance.currentLanguage = Localization.instance.languages[i].name;
            }
        }
    }
    #endregion
}
