using UnityEngine;

/// <summary>
/// Lobby button that joins any waiting player, or else waits in a new room.
/// </summary>
public class RandomMatchButton : MonoBehaviour
{
	private Lobby lobby;

	public bool Visible
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public void SetupButton(Lobby lobby)
	{
		this.lobby = lobby;
	}

	public void OnClick()
	{
		if (lobby.CheckEnoughPvpPoint())
		{
			lobby.PressRandomMatchButton();
		}
	}
}
