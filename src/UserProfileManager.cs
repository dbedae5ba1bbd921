using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the three hero profiles (Hero1 to Hero3), the selected hero, the game settings and the
/// PVP points and record (all saved in PlayerPrefs), and the two PVP loadouts.
/// </summary>
public class UserProfileManager : MonoBehaviour
{
	/// <summary>
	/// PVP points refill by one every PVP_POINT_INTERVAL seconds of game time (Time.time), up to
	/// PVP_POINT_MAX; a match costs 30.
	/// </summary>
	public const float PVP_POINT_INTERVAL = 120f;
	private const float PVP_POINT_MAX = 90f;

	/// <summary>
	/// Set on the Manager object: leaving the lobby then disconnects instead of opening a room.
	/// </summary>
	public bool PVPAutoLogin;

	/// <summary>
	/// Keys of rewards waiting to be shown (this session).
	/// </summary>
	public List<string> PendRewardList = new List<string>();

	private float lastPvpPointTime;
	private Dictionary<string, UserProfile> profiles = new Dictionary<string, UserProfile>();
	private PVPProfile pvpProfile;

	private PVPProfile enemyProfile;

	/// <summary>
	/// The opponent's loadout; until one is known, the player's own (PVPInfo fills its enemy panel on Awake).
	/// </summary>
	public PVPProfile EnemyProfile
	{
		get { return enemyProfile ?? PvpProfile; }
		set { enemyProfile = value; }
	}

	public void Awake()
	{
		lastPvpPointTime = Time.time;
	}

	public string GetSelectedHero()
	{
		return PlayerPrefs.GetString("SelectedHero", "Hero1");
	}

	public void SetSelectedHero(string heroKey)
	{
		PlayerPrefs.SetString("SelectedHero", heroKey);
		PlayerPrefs.Save();
	}

	public UserProfile GetSelectedProfile()
	{
		string heroKey = GetSelectedHero();
		if (!profiles.ContainsKey(heroKey))
		{
			profiles[heroKey] = new UserProfile(heroKey, false);
		}
		return profiles[heroKey];
	}

	public void RestoreDefaultProfile(string heroKey)
	{
		profiles[heroKey] = new UserProfile(heroKey, true);
		profiles[heroKey].SaveUserProfile();
	}

	public void RestoreGameConfig()
	{
		SetSelectedHero("Hero1");
		SoundEffectVolume = BackgroundMusicVolume = RatingPopupPercentage = 1f;
		CurrentLanguage = default(GameLanguage);
		PvpPoint = PVP_POINT_MAX;
		PlayerPrefs.SetInt("PVPRecordWin", 0);
		PlayerPrefs.SetInt("PVPRecordLose", 0);
		PlayerPrefs.Save();
	}

	public float SoundEffectVolume
	{
		get { return PlayerPrefs.GetFloat("SoundEffectVolume", 1f); }
		set { SaveFloat("SoundEffectVolume", value); }
	}

	public float BackgroundMusicVolume
	{
		get { return PlayerPrefs.GetFloat("BackgroundMusicVolume", 1f); }
		set { SaveFloat("BackgroundMusicVolume", value); }
	}

	/// <summary>
	/// Chance of asking for a rating; 0 never asks again.
	/// </summary>
	public float RatingPopupPercentage
	{
		get { return PlayerPrefs.GetFloat("RatingPopupPercentage", 1f); }
		set { SaveFloat("RatingPopupPercentage", value); }
	}

	public GameLanguage CurrentLanguage
	{
		get { return (GameLanguage)PlayerPrefs.GetInt("CurrentLanguage", 0); }
		set
		{
			PlayerPrefs.SetInt("CurrentLanguage", (int)value);
			PlayerPrefs.Save();
		}
	}

	#region PVP

	public PVPProfile PvpProfile
	{
		get
		{
			if (pvpProfile == null) ReloadPVPProfile();
			return pvpProfile;
		}
	}

	public void ReloadPVPProfile()
	{
		pvpProfile = new PVPProfile(GetSelectedProfile());
	}

	/// <summary>
	/// Game time of the last refill (or of the moment the points were last seen full); the next
	/// point comes PVP_POINT_INTERVAL seconds after it.
	/// </summary>
	public float LastPvpPointTime
	{
		get
		{
			RefillPvpPoint();
			return lastPvpPointTime;
		}
	}

	public float PvpPoint
	{
		get { return RefillPvpPoint(); }
		set
		{
			// Refilling first starts the clock now when a spend comes from full points.
			RefillPvpPoint();
			StorePvpPoint(value);
		}
	}

	public bool EnoughPvpPoint()
	{
		return PvpPoint >= 30f;
	}

	private float RefillPvpPoint()
	{
		float point = PlayerPrefs.GetFloat("PvpPoint", PVP_POINT_MAX);
		int refills = (int)((Time.time - lastPvpPointTime) / PVP_POINT_INTERVAL);
		if (point >= PVP_POINT_MAX)
		{
			lastPvpPointTime = Time.time;
		}
		else if (refills > 0)
		{
			lastPvpPointTime += refills * PVP_POINT_INTERVAL;
			point = StorePvpPoint(point + refills);
		}
		return point;
	}

	private float StorePvpPoint(float point)
	{
		point = Mathf.Clamp(point, 0f, PVP_POINT_MAX);
		SaveFloat("PvpPoint", point);
		return point;
	}

	public int PVPRecordWin
	{
		get { return PlayerPrefs.GetInt("PVPRecordWin", 0); }
	}

	public int PVPRecordLose
	{
		get { return PlayerPrefs.GetInt("PVPRecordLose", 0); }
	}

	/// <summary>
	/// Counts a win or a loss; a draw is not recorded.
	/// </summary>
	public void SavePVPRecord(PlayerWinLose result)
	{
		if (result == PlayerWinLose.Win || result == PlayerWinLose.Lose)
		{
			string key = "PVPRecord" + result;
			PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
			PlayerPrefs.Save();
		}
	}

	#endregion

	private void SaveFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
		PlayerPrefs.Save();
	}
}
