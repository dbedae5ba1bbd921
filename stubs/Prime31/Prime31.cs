// Stands in for the Prime31 plugin helpers: P31Error, ResultLogger and the Amazon GameCircle binding (log only).
using UnityEngine;

namespace Prime31
{
	public class P31Error
	{
		public string message;

		public P31Error(string message)
		{
			this.message = message;
		}

		public override string ToString()
		{
			return message;
		}
	}

	public static class ResultLogger
	{
		public static void logObject(object result)
		{
			Debug.Log("Result: " + result);
		}
	}
}

public static class GameCircle
{
	public static void showAchievementsOverlay()
	{
		Debug.Log("GameCircle: achievements overlay (no GameCircle here)");
	}
}
