// Stand-in for PlayMaker (not the real library).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public sealed class ActionCategoryAttribute : Attribute { public ActionCategoryAttribute(string category) { } }

	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }

	public class FsmOwnerDefault { }

	public class Fsm
	{
		public GameObject Owner;
		/// <summary>
		/// Ignores its argument and returns Owner; in PlayMaker an FsmOwnerDefault can also name
		/// another GameObject than the owner.
		/// </summary>
		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault) { return Owner; }
	}

	public abstract class FsmStateAction
	{
		public Fsm Fsm { get; set; }
		public GameObject Owner { get { return Fsm.Owner; } }
		public virtual void OnEnter() { }
	}

	public class FsmBool { public bool Value { get; set; } }

	public class FsmInt { public int Value { get; set; } }

	// A variable is made on its first request and kept.
	public class FsmVariables
	{
		readonly Dictionary<string, FsmBool> bools = new Dictionary<string, FsmBool>();
		readonly Dictionary<string, FsmInt> ints = new Dictionary<string, FsmInt>();

		public FsmBool GetFsmBool(string name) { return Get(bools, name); }
		public FsmInt GetFsmInt(string name) { return Get(ints, name); }

		static T Get<T>(Dictionary<string, T> vars, string name) where T : new()
		{
			T v;
			if (!vars.TryGetValue(name, out v)) vars[name] = v = new T();
			return v;
		}
	}
}

// Keeps the state machine's variables and records the events sent to it.
public class PlayMakerFSM : MonoBehaviour
{
	public HutongGames.PlayMaker.FsmVariables FsmVariables { get; } = new HutongGames.PlayMaker.FsmVariables();
	public List<string> SentEvents = new List<string>();
	public void SendEvent(string eventName) { SentEvents.Add(eventName); }
}
