using UnityEngine;

/// <summary>
/// Battle clock on the "Timer" object; a TimeLimit of 0 never runs out.
/// </summary>
public class GameTimer : MonoBehaviour
{
	private bool running = true;

	public float TimeLimit { get; set; }

	public float EllapsedTime { get; set; }

	public void Update()
	{
		if (running)
			EllapsedTime += Time.deltaTime;
	}

	public bool IsTimeUp()
	{
		return TimeLimit > 0 && EllapsedTime >= TimeLimit;
	}

	public void StopTimer()
	{
		running = false;
	}
}
