/*
 * Logs an error, without throwing, whenever a checked condition is false.
 */
using UnityEngine;

public static class Assertion
{
	public static void Assert(bool condition, string message)
	{
		if (!condition)
			Debug.LogError("Assertion failed: " + message);
	}
}
