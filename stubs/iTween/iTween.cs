// Stand-in for iTween (not the real library).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInOutQuint }
	public enum LoopType { pingPong }

	Hashtable args;
	float from, to, time, elapsed;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	// Adds a tween to target that sends "onupdate" with the value going from "from" to "to" over
	// "time" seconds, then "oncomplete"; with a "looptype" it goes back and forth forever.
	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween t = target.AddComponent<iTween>();
		t.args = args;
		t.from = Convert.ToSingle(args["from"]);
		t.to = Convert.ToSingle(args["to"]);
		t.time = Convert.ToSingle(args["time"]);
	}

	// Stops every tween on target.
	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) { t.enabled = false; Destroy(t); }
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		float e = !EaseType.easeInOutQuint.Equals(args["easetype"]) ? p : p < 0.5f ? 16f * p * p * p * p * p : 1f - (float)Math.Pow(2f - 2f * p, 5f) / 2f;
		string onUpdate = args["onupdate"] as string;
		if (onUpdate != null) gameObject.SendMessage(onUpdate, from + (to - from) * e);
		if (p < 1f) return;
		if (args["looptype"] == null)
		{
			string onComplete = args["oncomplete"] as string;
			if (onComplete != null) gameObject.SendMessage(onComplete);
			Destroy(this);
			return;
		}
		float f = from; from = to; to = f;
		elapsed = 0f;
	}
}
