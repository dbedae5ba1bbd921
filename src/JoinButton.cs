using UnityEngine;

/// <summary>
/// Join button of a friend-list item: joins the friend's room. It hides when the room cannot be
/// joined.
/// </summary>
public class JoinButton : MonoBehaviour
{
	private Lobby lobby;
	private string roomName;

	/// <summary>
	/// A null room name disables joining.
	/// </summary>
	public void SetupButton(Lobby lobby, string roomName)
	{
		this.lobby = lobby;
		this.roomName = roomName;
		gameObject.SetActive(roomName != null);
	}

	public void OnClick()
	{
		if (!lobby.CheckEnoughPvpPoint())
		{
			return;
		}
		lobby.JoiningRoomName = roomName;
		Manager.NetworkEventManager.JoinRoom(roomName);
		lobby.PressJoinButton();
	}
}
