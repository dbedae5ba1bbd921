using UnityEngine;

/// <summary>
/// Scale tween that overshoots 'to' by about a tenth before settling, as a popup opens; with
/// reverseTween it plays from 'to' back to 'from'.
/// </summary>
public class TweenScaleWithBounce : UITweener
{
	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.one;
	public bool reverseTween;
	
	protected override void OnUpdate(float factor, bool isFinished)
	{
		float u = (reverseTween ? 1f - factor : factor) - 1f;
		// Back-out curve: 0 at the start, about 1.1 just past halfway, 1 at the end.
		float t = 1f + u * u * (2.7f * u + 1.7f);
		transform.localScale = from + (to - from) * t;
	}
}
