using System;

public static class Utils
{
	/// <summary>
	/// Reseeds UnityEngine.Random from the clock before a roll.
	/// </summary>
	public static void SeedRandomizer()
	{
		UnityEngine.Random.InitState(Environment.TickCount);
	}
}
