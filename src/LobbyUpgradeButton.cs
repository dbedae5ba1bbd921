using UnityEngine;

/// <summary>
/// Lobby button that goes to the upgrade menu; its back button returns to the lobby.
/// </summary>
public class LobbyUpgradeButton : MonoBehaviour
{
	public bool Visible
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public void OnClick()
	{
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
	}
}
