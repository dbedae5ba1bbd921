// Stand-in for Unity's MonoBehaviour, coroutines and Invoke (not the real engine).
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, isOn, started;
		internal bool On { get { return !dead && awoken && enabled && !gameObject.IsAsset && gameObject.activeInHierarchy; } }

		public Coroutine StartCoroutine(IEnumerator routine) { return Run(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return Run(EngineHost.Msg(this, methodName) as IEnumerator, methodName); }

		Coroutine Run(IEnumerator routine, string name)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + this.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = this, routine = routine, name = name };
			EngineHost.routines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName) { foreach (Coroutine c in EngineHost.routines) if (ReferenceEquals(c.owner, this) && c.name == methodName) c.done = true; }
		public void StopAllCoroutines() { foreach (Coroutine c in EngineHost.routines) if (ReferenceEquals(c.owner, this)) c.done = true; }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			// Unity throws when the repeat rate is not above a small positive minimum; this stub
			// queues the call at any rate, zero or negative included.
			EngineHost.invokes.Add(new Inv { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { EngineHost.invokes.RemoveAll(i => ReferenceEquals(i.owner, this)); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done;
		internal int stamp;
		object wait;
		float until;

		internal void Step()
		{
			stamp = EngineHost.pass;
			try { if (!routine.MoveNext()) { done = true; return; } }
			catch (Exception e) { done = true; EngineHost.Exceptions.Add(e); Debug.LogError(e); return; }
			wait = routine.Current;
			if (wait is IEnumerator e2) wait = owner.StartCoroutine(e2);
			if (wait is WaitForSeconds s) until = Time.time + s.seconds;
		}

		internal bool Ready(bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (wait is WaitForSeconds) return Time.time + 1e-5f >= until;
			if (wait is AsyncOperation a) return a.isDone;
			if (wait is Coroutine c) return c.done;
			return true;
		}
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	public class AsyncOperation
	{
		internal string scene;
		public bool isDone { get; internal set; }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
