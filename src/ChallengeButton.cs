using UnityEngine;

/// <summary>
/// Lobby button that makes a room for a friend to join.
/// </summary>
public class ChallengeButton : MonoBehaviour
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
			lobby.PressChallengeButton();
		}
	}
}
