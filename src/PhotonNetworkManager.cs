using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// What PhotonNetworkManager.EventHandler reports; its data is always an int (a player id, a
/// count or a code).
/// </summary>
public enum PhotonNetworkEvent
{
	RoomListUpdate,
	JoinedLobby,
	Disconnected,
	PlayerDisconnected,
	FailedToConnect,
	JoinedRoom,
	PlayerConnected,
	CreateRoomFailed,
	JoinRoomFailed,
	JoinRandomRoomFailed
}

public delegate void PhotonNetworkEventHandler(PhotonNetworkEvent e, object data);

public delegate void PhotonCustomEventHandler(byte eventCode, Hashtable evData);

public enum ServerRegion
{
}

/// <summary>
/// The game's Photon client. Once on the master server it joins the lobby, and it reports every
/// change to the screens through EventHandler and every custom event through CustomEventHandler.
/// </summary>
public class PhotonNetworkManager : LoadBalancingClient
{
	public int perferServerRegion;

	public event PhotonNetworkEventHandler EventHandler;
	public event PhotonCustomEventHandler CustomEventHandler;

	/// <summary>
	/// The rooms of the last room-list update, by name.
	/// </summary>
	public Dictionary<string, Room> Rooms
	{
		get { return RoomInfoList; }
	}

	/// <summary>
	/// The room's master: the player who made it, or the one left when the maker went.
	/// </summary>
	public bool IsHost()
	{
		return CurrentRoom != null && LocalPlayer.IsMasterClient;
	}

	public void LeaveRoom()
	{
		OpLeaveRoom();
	}

	public override void OnStatusChanged(StatusCode statusCode)
	{
		switch (statusCode)
		{
		case StatusCode.Connect:
			OpJoinLobby();
			break;
		case StatusCode.ExceptionOnConnect:
			Raise(PhotonNetworkEvent.FailedToConnect, (int)statusCode);
			break;
		case StatusCode.Disconnect:
			Raise(PhotonNetworkEvent.Disconnected, (int)statusCode);
			break;
		}
	}

	public override void OnOperationResponse(OperationCode operationCode, short returnCode)
	{
		switch (operationCode)
		{
		case OperationCode.JoinLobby:
			Raise(PhotonNetworkEvent.JoinedLobby, 0);
			break;
		case OperationCode.Leave:
			// Back on the master server after a room: go back to the lobby.
			OpJoinLobby();
			break;
		default:
			if (returnCode == ErrorCode.Ok)
			{
				Raise(PhotonNetworkEvent.JoinedRoom, LocalPlayer.ID);
			}
			else
			{
				Raise(operationCode == OperationCode.CreateGame ? PhotonNetworkEvent.CreateRoomFailed :
					operationCode == OperationCode.JoinGame ? PhotonNetworkEvent.JoinRoomFailed :
					PhotonNetworkEvent.JoinRandomRoomFailed, returnCode);
			}
			break;
		}
	}

	public override void OnEvent(byte eventCode, object data, int actorNr)
	{
		switch (eventCode)
		{
		case EventCode.GameList:
			Raise(PhotonNetworkEvent.RoomListUpdate, Rooms.Count);
			break;
		case EventCode.Join:
			Raise(PhotonNetworkEvent.PlayerConnected, actorNr);
			break;
		case EventCode.Leave:
			Raise(PhotonNetworkEvent.PlayerDisconnected, actorNr);
			break;
		default:
			if (CustomEventHandler != null)
			{
				CustomEventHandler(eventCode, data as Hashtable);
			}
			break;
		}
	}

	private void Raise(PhotonNetworkEvent e, int data)
	{
		if (EventHandler != null)
		{
			EventHandler(e, data);
		}
	}
}
