// Stand-in for Unity's SceneManager (not the real engine): scenes hold nothing; the host builds their objects.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static string active = "";
		static List<string> seen = new List<string>();

		public static Scene GetActiveScene() { return new Scene { name = active }; }
		// The load happens at the end of the frame, as in Unity.
		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation { scene = sceneName };
			EngineHost.loads.Add(op);
			return op;
		}

		// Destroys every scene object not kept by DontDestroyOnLoad, makes the scene active, lets the host
		// build it, then calls OnLevelWasLoaded on every awake behaviour.
		internal static void Load(AsyncOperation op)
		{
			foreach (GameObject g in EngineHost.all.ToArray())
				if (g.transform.parent == null && !g.kept && !g.asset) EngineHost.Kill(g);
			active = op.scene;
			if (!seen.Contains(active)) seen.Add(active);
			EngineHost.SceneLoaded?.Invoke(active);
			foreach (MonoBehaviour m in Object.FindObjectsOfType(typeof(MonoBehaviour)))
				if (m.awoken && !m.dead) EngineHost.Msg(m, "OnLevelWasLoaded", seen.IndexOf(active));
			op.isDone = true;
		}
	}
}
