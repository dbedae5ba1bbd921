using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Plays Unity's part for the tests: a fresh engine world with its own PlayerPrefs folder, the
/// InitScene started through the example's own builder, and the objects a scene or prefab would
/// hold, built with their serialized fields filled.
/// </summary>
public static class GameHost
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public static string NewPrefsFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	/// <summary>A clean world and first run: returns the Manager object after the Title scene loaded.</summary>
	public static GameObject Start()
	{
		EngineHost.Reset();
		ExitGames.Client.Photon.LoadBalancing.GameServerStandIn.Reset();
		// A fresh process would make a new client: the old one keeps the last world's handlers.
		typeof(Manager).GetField("photonNetworkManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Muneris.MunerisSdk.Reset();
		Prime31.FacebookSdk.Reset();
		EngineHost.PlayerPrefsFolder = NewPrefsFolder();
		return InitScene.Start();
	}

	/// <summary>
	/// Loads a scene by its Unity name and lets <paramref name="build"/> create what the scene holds
	/// before OnLevelWasLoaded, as a scene load does.
	/// </summary>
	public static void LoadScene(string name, Action build = null)
	{
		EngineHost.SceneLoaded = loaded => { if (loaded == name && build != null) build(); };
		UnityEngine.SceneManagement.SceneManager.LoadScene(name);
		EngineHost.RunFrame();
	}

	/// <summary>
	/// An object holding a T, with every null GameObject or component field of T (public or
	/// serialized) filled by a child object named after the field; then activated, or kept as a prefab.
	/// </summary>
	public static T Build<T>(string name, bool prefab = false, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent;
		T component = go.AddComponent<T>();
		Fill(component, 2);
		if (prefab) EngineHost.MarkPrefab(go);
		go.SetActive(true);
		return component;
	}

	static void Fill(Component component, int depth)
	{
		for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(Fields | BindingFlags.DeclaredOnly))
			{
				if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
				if (field.GetValue(component) != null && !field.GetValue(component).Equals(null)) continue;
				Type fieldType = field.FieldType;
				if (fieldType == typeof(GameObject))
				{
					GameObject child = new GameObject(field.Name);
					child.transform.parent = component.transform;
					field.SetValue(component, child);
				}
				else if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract && fieldType != typeof(Transform)
					&& !(fieldType.IsAssignableFrom(component.GetType())) && depth > 0)
				{
					GameObject child = new GameObject(field.Name);
					child.transform.parent = component.transform;
					Component made = child.AddComponent(fieldType);
					if (depth > 1) Fill(made, depth - 1);
					field.SetValue(component, made);
				}
			}
		}
	}

	/// <summary>Sets a field by name, private or inherited.</summary>
	public static void Set(object target, string field, object value)
	{
		FindField(target.GetType(), field).SetValue(target, value);
	}

	public static T Get<T>(object target, string field)
	{
		return (T)FindField(target.GetType(), field).GetValue(target);
	}

	static FieldInfo FindField(Type type, string name)
	{
		for (; type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, Fields | BindingFlags.DeclaredOnly);
			if (field != null) return field;
		}
		throw new MissingFieldException(name);
	}

	/// <summary>The opponent's client sends a request or response of that code, with key-value pairs.</summary>
	public static void Raise(PhotonNetworkManager opponent, object code, params object[] keysAndValues)
	{
		System.Collections.Hashtable table = new System.Collections.Hashtable();
		table[RequestManager.KEY_CODE] = code;
		for (int i = 0; i < keysAndValues.Length; i += 2) table[keysAndValues[i]] = keysAndValues[i + 1];
		opponent.OpRaiseEvent(code is CustomRequest ? RequestManager.EVENT_CODE : ResponseManager.EVENT_CODE, table);
	}

	/// <summary>Clicks an NGUI button as a touch does, and fails on what the click threw.</summary>
	public static void Click(Component button)
	{
		button.gameObject.SendMessage("OnClick");
		ThrowCaught();
	}

	/// <summary>Rethrows the first exception the engine caught from game code.</summary>
	public static void ThrowCaught()
	{
		if (EngineHost.Exceptions.Count > 0)
		{
			Exception first = EngineHost.Exceptions[0];
			EngineHost.Exceptions.Clear();
			throw new Exception("game code threw: " + first.Message, first);
		}
	}
}
