// Stand-in for Unity's smaller engine types: application, screen, GUI, physics, audio, graphics, web, Android (not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	public enum RuntimePlatform { WindowsPlayer, Android }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; }
		public static NetworkReachability internetReachability { get; set; }
		public static bool runInBackground { get; set; }
		public static List<string> OpenedUrls = new List<string>();
		public static bool QuitCalled;
		public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { QuitCalled = true; Debug.Log("Application.Quit"); }
		internal static void Reset()
		{
			platform = RuntimePlatform.WindowsPlayer; internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			OpenedUrls.Clear(); QuitCalled = false;
		}
		static Application() { Reset(); }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed here; Unity reports the size of the actual screen or window.
		/// </summary>
		public static int width { get; } = 1280;
		public static int height { get; } = 720;
	}

	// Nothing is drawn and no button is ever pressed.
	public static class GUI
	{
		public static Color color { get; set; }
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
	}

	public class Collider : Component { public bool enabled { get; set; } = true; }
	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
	}
	public class Renderer : Component { public bool enabled { get; set; } = true; }
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public Vector3 velocity { get; set; }
		public void WakeUp() { }
	}

	// No clips are loaded here, so there are no states to list.
	public sealed class Animation : Behaviour, IEnumerable
	{
		public void Stop() { }
		public IEnumerator GetEnumerator() { yield break; }
	}
	public sealed class AnimationState { public float speed { get; set; } = 1f; }

	public sealed class AudioClip : Object { }
	// Records what plays; clips have no length, so a played source plays until stopped.
	public sealed class AudioSource : Behaviour
	{
		public static List<string> Played = new List<string>();
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; if (clip != null) Played.Add(clip.name); }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { if (clip != null) Played.Add(clip.name); }
	}
	public sealed class AudioListener : Behaviour { }

	public class Texture : Object { }
	public enum TextureFormat { RGB24 }
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }
		/// <summary>
		/// Copies nothing; in Unity ReadPixels reads pixels from the screen into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
	}
	/// <summary>
	/// Returns a new shader for any name; Unity's Shader.Find gives null when no shader has that
	/// name.
	/// </summary>
	public class Shader : Object { public static Shader Find(string name) { return new Shader(); } }
	public class Material : Object
	{
		public Texture mainTexture { get; set; }
		public Material(Shader shader) { }
		public Material(Material source) { mainTexture = source.mainTexture; }
	}

	// No network here: every request fails at once, with no texture.
	public sealed class WWW : IDisposable
	{
		public WWW(string url) { }
		public Texture2D texture { get { return null; } }
		public void Dispose() { }
	}

	// Nothing happens off Android.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Dispose() { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
