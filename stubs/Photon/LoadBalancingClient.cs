// Stands in for Photon's LoadBalancing client: every operation goes to the in-process GameServerStandIn and is answered on the next Service().
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public enum ClientState { Uninitialized, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, ConnectingToGameserver, Joined, DisconnectingFromGameserver, Disconnecting, Disconnected }

	public enum StatusCode { Connect, Disconnect, ExceptionOnConnect }

	public enum OperationCode : byte { JoinLobby, CreateGame, JoinGame, JoinRandomGame, Leave }

	public static class ErrorCode
	{
		public const short Ok = 0, GameIdAlreadyExists = 1, GameDoesNotExist = 2, GameFull = 3, NoRandomMatchFound = 5;
	}

	/// <summary>Codes of the server's own events; custom events use codes below 200.</summary>
	public static class EventCode
	{
		public const byte GameList = 250, Join = 251, Leave = 252;
	}

	public class Player
	{
		public int ID { get; internal set; }
		public bool IsMasterClient { get; internal set; }
		public Hashtable CustomProperties { get; internal set; } = new Hashtable();

		internal Player Copy() { return (Player)MemberwiseClone(); }
	}

	public class RoomInfo
	{
		public string Name { get; internal set; }
		public int PlayerCount { get; internal set; }
		public byte MaxPlayers { get; internal set; }
		public Hashtable CustomProperties { get; internal set; } = new Hashtable();
	}

	public class Room : RoomInfo
	{
		public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();

		internal Room Copy()
		{
			Room room = new Room { Name = Name, PlayerCount = Players.Count, MaxPlayers = MaxPlayers, CustomProperties = new Hashtable(CustomProperties) };
			foreach (KeyValuePair<int, Player> pair in Players) room.Players[pair.Key] = pair.Value.Copy();
			return room;
		}
	}

	public class LoadBalancingClient
	{
		internal readonly Queue<Action> Inbox = new Queue<Action>();

		public ClientState State { get; internal set; }
		public Room CurrentRoom { get; internal set; }
		/// <summary>The rooms of the last room-list update received in the lobby, by name.</summary>
		public Dictionary<string, Room> RoomInfoList { get; internal set; } = new Dictionary<string, Room>();
		/// <summary>Its CustomProperties go with the player into the rooms it joins.</summary>
		public Player LocalPlayer { get; internal set; } = new Player();

		private bool OnMaster { get { return State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby; } }

		public bool ConnectToMaster(string appId, string appVersion, string playerName)
		{
			GameServerStandIn.Register(this);
			return Send(ClientState.ConnectingToMasterserver, () => GameServerStandIn.Connect(this));
		}

		public bool OpJoinLobby()
		{
			return State == ClientState.ConnectedToMaster && Send(State, () => GameServerStandIn.JoinLobby(this));
		}

		public bool OpCreateRoom(string roomName, byte maxPlayers, Hashtable customRoomProperties)
		{
			return OnMaster && Send(ClientState.ConnectingToGameserver, () => GameServerStandIn.CreateRoom(this, roomName, maxPlayers, customRoomProperties));
		}

		public bool OpJoinRoom(string roomName)
		{
			return OnMaster && Send(ClientState.ConnectingToGameserver, () => GameServerStandIn.JoinRoom(this, roomName));
		}

		public bool OpJoinRandomRoom()
		{
			return OnMaster && Send(ClientState.ConnectingToGameserver, () => GameServerStandIn.JoinRoom(this, null));
		}

		public bool OpLeaveRoom()
		{
			return State == ClientState.Joined && Send(ClientState.DisconnectingFromGameserver, () => GameServerStandIn.LeaveRoom(this));
		}

		/// <summary>Adds to the properties of the room this client is in; the lobby's room lists show them.</summary>
		public bool OpSetCustomPropertiesOfRoom(Hashtable gameProperties)
		{
			return State == ClientState.Joined && GameServerStandIn.SetRoomProperties(this, gameProperties);
		}

		/// <summary>The other players of the room receive a copy of the data on their next Service().</summary>
		public bool OpRaiseEvent(byte eventCode, object customEventContent)
		{
			return State == ClientState.Joined && GameServerStandIn.RaiseEvent(this, eventCode, customEventContent);
		}

		public void Disconnect()
		{
			if (State != ClientState.Uninitialized && State != ClientState.Disconnected)
				Send(ClientState.Disconnecting, () => GameServerStandIn.Disconnect(this));
		}

		/// <summary>Handles the answers and events that reached this client before the call.</summary>
		public void Service()
		{
			for (int n = Inbox.Count; n > 0 && Inbox.Count > 0; n--) Inbox.Dequeue()();
		}

		private bool Send(ClientState state, Action operation)
		{
			State = state;
			Inbox.Enqueue(operation);
			return true;
		}

		public virtual void OnStatusChanged(StatusCode statusCode) { }
		public virtual void OnOperationResponse(OperationCode operationCode, short returnCode) { }
		/// <summary>actorNr is the player the event is from or about (0 for a room list).</summary>
		public virtual void OnEvent(byte eventCode, object data, int actorNr) { }
	}
}
