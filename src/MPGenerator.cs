using System;
using UnityEngine;

/// <summary>
/// The mana meter: fills at mpPerSecond up to maxMP while TriggerTimer is on.
/// </summary>
public class MPGenerator : MonoBehaviour
{
	public float mpPerSecond = 10f;
	private float maxMP = 100f;
	private float mp;

	public bool TriggerTimer { get; set; } = true;

	public float RequireMP { get; set; }

	public int CurrentMPLevel
	{
		get { return (int)mp; }
		set { mp = value; }
	}

	public void Update()
	{
		if (TriggerTimer)
			mp = Math.Min(mp + mpPerSecond * Time.deltaTime, maxMP);
	}
}
