// Stand-in for NGUI's Localization (not the real library).
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInst;
	public TextAsset[] languages = new TextAsset[0];
	string mLanguage;
	Dictionary<string, string> mDict = new Dictionary<string, string>();

	// The live component; one is made on its own object when none exists.
	public static Localization instance
	{
		get
		{
			if (mInst == null)
			{
				GameObject go = new GameObject("Localization");
				DontDestroyOnLoad(go);
				mInst = go.AddComponent<Localization>();
			}
			return mInst;
		}
	}

	void Awake() { mInst = this; }

	// Starts with the language saved in PlayerPrefs "Language", else the first one. Setting it
	// loads that language, saves the choice and sends OnLocalize to every object.
	public string currentLanguage
	{
		get
		{
			if (mLanguage == null && languages.Length > 0) Select(PlayerPrefs.HasKey("Language") ? PlayerPrefs.GetString("Language") : languages[0].name);
			return mLanguage;
		}
		set
		{
			Select(value);
			PlayerPrefs.SetString("Language", value);
			HashSet<GameObject> done = new HashSet<GameObject>();
			foreach (MonoBehaviour mb in FindObjectsOfType(typeof(MonoBehaviour)))
				if (done.Add(mb.gameObject)) mb.gameObject.SendMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Select(string name)
	{
		mLanguage = name;
		mDict = Read(Array.Find(languages, l => l.name == name));
	}

	public string Get(string key)
	{
		string value;
		return currentLanguage != null && mDict.TryGetValue(key, out value) ? value : key;
	}

	public string Get(string key, int languageIndex)
	{
		string value;
		return Read(languages[languageIndex]).TryGetValue(key, out value) ? value : key;
	}

	// Lines "key = value"; blank lines and // comments are skipped, "\n" in a value is a line break.
	static Dictionary<string, string> Read(TextAsset asset)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		if (asset == null) return dict;
		foreach (string raw in asset.text.Split('\n'))
		{
			string line = raw.Trim();
			int i = line.IndexOf(" = ");
			if (i < 0 || line.StartsWith("//")) continue;
			dict[line.Substring(0, i).Trim()] = line.Substring(i + 3).Trim().Replace("\\n", "\n");
		}
		return dict;
	}
}
