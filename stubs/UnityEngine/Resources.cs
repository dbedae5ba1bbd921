// Stand-in for Unity's Resources and TextAsset (not the real engine).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// An asset the host registered under the path, else a TextAsset from a file in EngineHost.ResourcesFolder
		// named path plus any extension, else null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (EngineHost.resources.TryGetValue(path, out Object o)) return systemTypeInstance.IsInstanceOfType(o) ? o : null;
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			string full = Path.Combine(EngineHost.ResourcesFolder, path), dir = Path.GetDirectoryName(full);
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
			return file == null ? null : new TextAsset { name = Path.GetFileName(full), text = File.ReadAllText(file) };
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}
}
