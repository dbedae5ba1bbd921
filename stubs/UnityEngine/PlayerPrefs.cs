// Stand-in for Unity's PlayerPrefs (not the real engine): kept in a file in EngineHost.PlayerPrefsFolder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string FilePath { get { return Path.Combine(EngineHost.PlayerPrefsFolder, "PlayerPrefs.txt"); } }
		static Dictionary<string, object> Values { get { if (values == null) Load(); return values; } }

		// One line per key: type letter, key and value, the last two URL-escaped.
		internal static void Load()
		{
			values = new Dictionary<string, object>();
			if (!System.IO.File.Exists(FilePath)) return;
			foreach (string[] p in System.IO.File.ReadAllLines(FilePath).Select(l => l.Split(' ')).Where(p => p.Length == 3))
			{
				string v = Uri.UnescapeDataString(p[2]);
				values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
			}
		}

		public static void Save()
		{
			Directory.CreateDirectory(EngineHost.PlayerPrefsFolder);
			System.IO.File.WriteAllLines(FilePath, Values.Select(p => (p.Value is int ? "i " : p.Value is float ? "f " : "s ")
				+ Uri.EscapeDataString(p.Key) + " " + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
		}

		/// <summary>
		/// Each set rewrites the whole file at once, whereas Unity keeps changes in memory until
		/// Save or a normal quit.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
	}
}
