/*
 * Checks start-up persistence: a first start loads Title and saves Hero1 as the selected hero.
 * InitScene.Start then runs on a reset host that keeps the same PlayerPrefs folder, restores Hero2
 * and again lands on Title.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("engine")]
public class StartTests
{
	[Fact]
	public void FirstRunRestoresProfilesAndLoadsTitleAndSecondRunFindsThem()
	{
		GameHost.Start();
		Assert.Equal("Title", SceneManager.GetActiveScene().name);
		Assert.Equal("Hero1", Manager.UserProfileManager.GetSelectedHero());
		Assert.True(PlayerPrefs.HasKey("SelectedHero"));
		Assert.Empty(EngineHost.Exceptions);

		Manager.UserProfileManager.SetSelectedHero("Hero2");
		string folder = EngineHost.PlayerPrefsFolder;
		// Resetting the host but reusing its PlayerPrefs folder makes the next start read the
		// saved data.
		EngineHost.Reset();
		EngineHost.PlayerPrefsFolder = folder;
		InitScene.Start();
		Assert.Equal("Hero2", Manager.UserProfileManager.GetSelectedHero());
		Assert.Equal("Title", SceneManager.GetActiveScene().name);
	}
}
