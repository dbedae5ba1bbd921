using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays Unity's part for the tests: a fresh engine world with its own PlayerPrefs folder, and the
/// InitScene started through the example's own builder.
/// </summary>
public static class GameHost
{
	public static string NewPrefsFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	/// <summary>A clean world and first run: returns the Manager object after the Title scene loaded.</summary>
	public static GameObject Start()
	{
		EngineHost.Reset();
		EngineHost.PlayerPrefsFolder = NewPrefsFolder();
		return InitScene.Start();
	}
}
