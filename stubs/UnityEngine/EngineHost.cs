// Stand-in for Unity's player loop, with the calls a host uses to drive it (not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameTime = 0.1f;
		public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		static string prefsFolder = Path.Combine(Path.GetTempPath(), "engine-standin-prefs");
		public static string PlayerPrefsFolder { get { return prefsFolder; } set { prefsFolder = value; ReloadPlayerPrefs(); } }
		// Exceptions thrown by game code the engine called (logged and swallowed, as Unity does).
		public static List<Exception> Exceptions = new List<Exception>();
		// Called with the scene name when a load is done, before OnLevelWasLoaded: build the scene's objects here.
		public static Action<string> SceneLoaded;

		internal static List<GameObject> all = new List<GameObject>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<Inv> invokes = new List<Inv>();
		internal static List<Object> doomed = new List<Object>();
		internal static List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static int pass;
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		public static void Reset()
		{
			foreach (GameObject g in all) { g.dead = true; foreach (Component c in g.comps) c.dead = true; }
			all.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); loads.Clear(); resources.Clear(); Exceptions.Clear();
			Time.time = Time.deltaTime = 0f; Time.timeScale = 1f;
			Input.down.Clear(); Input.next.Clear();
			SceneManager.active = ""; SceneLoaded = null;
			Application.Reset(); AudioSource.Played.Clear(); Random.InitState(0);
			ReloadPlayerPrefs();
		}

		public static void RunFrame()
		{
			pass++;
			// Every frame lasts FrameTime scaled by timeScale, however much real time passes; in
			// Unity deltaTime is the measured length of the last frame.
			Time.deltaTime = FrameTime * Time.timeScale; Time.time += Time.deltaTime;
			Input.down = Input.next; Input.next = new HashSet<KeyCode>();
			MonoBehaviour[] live = all.Where(g => !g.IsAsset).SelectMany(g => g.comps).OfType<MonoBehaviour>().ToArray();
			foreach (MonoBehaviour m in live)
				if (m.On && !m.started) { m.started = true; if (Msg(m, "Start") is IEnumerator e) m.StartCoroutine(e); }
			// Only Start and Update run here each frame; Unity also calls FixedUpdate, LateUpdate
			// and rendering and GUI messages such as OnGUI, none of which are ever called by this
			// loop.
			foreach (MonoBehaviour m in live) if (m.On && m.started) Msg(m, "Update");
			foreach (Inv i in invokes.ToArray())
				while (i.owner && invokes.Contains(i) && i.at <= Time.time + 1e-5f) {
					if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
					Msg(i.owner, i.method);
				}
			invokes.RemoveAll(i => !i.owner);
			Routines(false);
			pass++;
			Routines(true);
			Flush();
			AsyncOperation[] ls = loads.ToArray(); loads.Clear();
			foreach (AsyncOperation op in ls) SceneManager.Load(op);
			Flush();
			Input.down.Clear();
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
		public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / FrameTime - 1e-4)); }

		public static void MarkPrefab(GameObject go) { go.asset = true; Sync(go); }
		public static void RegisterResource(string path, Object asset) { resources[path] = asset; }
		public static void ReloadPlayerPrefs() { PlayerPrefs.Load(); }
		public static void PressKey(KeyCode key) { Input.next.Add(key); }

		static void Routines(bool endOfFrame)
		{
			foreach (Coroutine c in routines.ToArray())
				if (!c.done && c.stamp < pass && c.Ready(endOfFrame)) c.Step();
			routines.RemoveAll(c => c.done);
		}

		static void Flush()
		{
			while (doomed.Count > 0) { Object[] d = doomed.ToArray(); doomed.Clear(); foreach (Object o in d) Kill(o); }
		}

		internal static void Kill(Object o)
		{
			if (o.dead) return;
			if (o is GameObject g)
			{
				foreach (Transform t in g.transform.children.ToArray()) Kill(t.gameObject);
				foreach (Component c in g.comps.ToArray()) Kill(c);
				g.dead = true; all.Remove(g);
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				return;
			}
			o.dead = true;
			if (o is MonoBehaviour m)
			{
				Sync(m); m.StopAllCoroutines(); m.CancelInvoke();
				if (m.awoken) Msg(m, "OnDestroy");
			}
			if (o is Component k) k.gameObject.comps.Remove(k);
		}

		// Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's active flags.
		internal static void Sync(MonoBehaviour m)
		{
			GameObject g = m.gameObject;
			if (!m.dead && !g.IsAsset && g.activeInHierarchy && !m.awoken) { m.awoken = true; Msg(m, "Awake"); }
			bool on = m.On;
			if (on != m.isOn) { m.isOn = on; Msg(m, on ? "OnEnable" : "OnDisable"); }
			if (!g.activeInHierarchy) m.StopAllCoroutines();
		}

		internal static void Sync(GameObject g)
		{
			foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour m) Sync(m);
			foreach (Transform t in g.transform.children.ToArray()) Sync(t.gameObject);
		}

		internal static MethodInfo Find(Type t, string name, int parameterCount)
		{
			if (methods.TryGetValue((t, name, parameterCount), out MethodInfo m)) return m;
			for (Type b = t; b != null && m == null; b = b.BaseType)
				m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameterCount);
			return methods[(t, name, parameterCount)] = m;
		}

		internal static object Call(object o, MethodInfo m, params object[] a)
		{
			try { return m.Invoke(o, a); }
			catch (TargetInvocationException e) { Exceptions.Add(e.InnerException); Debug.LogError(e.InnerException); return null; }
		}

		// Calls the named method if the object has one (private ones too); returns what it returned.
		internal static object Msg(object o, string name, params object[] a)
		{
			MethodInfo m = Find(o.GetType(), name, a.Length);
			return m == null ? null : Call(o, m, a);
		}
	}

	internal class Inv { public MonoBehaviour owner; public string method; public float at, repeat; }

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), next = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// Gives the same answer as GetKeyDown, true in the frame a key was pressed; Unity's
		/// GetKeyUp is true in the frame the key is released.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return down.Contains(key); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}
}
