// Stand-in for NGUI's tweens (not the real library).
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	// As in NGUI, tweens run on real time unless told to follow the time scale, so a paused game still animates.
	public bool ignoreTimeScale = true;
	float mFactor;

	// Rewinds to the start; callers enable the tween to play it.
	public void Reset() { mFactor = 0f; }

	// Runs from 0 to 1 over duration, then turns itself off and calls callWhenFinished on eventReceiver.
	protected void Update()
	{
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + (ignoreTimeScale ? EngineHost.FrameTime : Time.deltaTime) / duration) : 1f;
		OnUpdate(mFactor, mFactor >= 1f);
		if (mFactor < 1f) return;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w == null) return;
		Color c = w.color;
		c.a = from + (to - from) * factor;
		w.color = c;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, factor);
	}
}
