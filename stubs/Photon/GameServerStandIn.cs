// Stands in for Photon's master and game servers: keeps the rooms and players of every client in this process; no network.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public static class GameServerStandIn
	{
		private class Game
		{
			public Room Room;
			public Dictionary<int, LoadBalancingClient> Clients = new Dictionary<int, LoadBalancingClient>();
			public int LastId;
		}

		/// <summary>False: connecting fails and the acceptance test fails.</summary>
		public static bool Reachable = true;
		/// <summary>Milliseconds a message takes there and back, checked by the acceptance test.</summary>
		public static int RoundTripTime = 50;

		private static readonly List<LoadBalancingClient> clients = new List<LoadBalancingClient>();
		private static readonly List<LoadBalancingClient> online = new List<LoadBalancingClient>();
		private static readonly List<LoadBalancingClient> lobby = new List<LoadBalancingClient>();
		private static readonly Dictionary<string, Game> games = new Dictionary<string, Game>();

		/// <summary>Forgets every room and player; every client seen is back to Uninitialized with nothing pending.</summary>
		public static void Reset()
		{
			foreach (LoadBalancingClient client in clients)
			{
				client.Inbox.Clear();
				client.State = ClientState.Uninitialized;
				client.CurrentRoom = null;
				client.RoomInfoList = new Dictionary<string, Room>();
			}
			clients.Clear();
			online.Clear();
			lobby.Clear();
			games.Clear();
			Reachable = true;
			RoundTripTime = 50;
		}

		public static bool AcceptanceTest(int maxRoundTripTime)
		{
			return Reachable && RoundTripTime <= maxRoundTripTime;
		}

		/// <summary>The server loses the client now (the others are told); the client learns it on its next Service().</summary>
		public static void Drop(LoadBalancingClient client)
		{
			Remove(client);
			client.Inbox.Clear();
			client.Inbox.Enqueue(() => Disconnect(client));
		}

		/// <summary>
		/// Unlike Photon, where the server answers a connect or an operation later and the client
		/// hears of it during Service(), Connect and the room operations in this stub call
		/// OnStatusChanged or OnOperationResponse at once, before they return; only events and room
		/// lists wait in the Inbox.
		/// </summary>
		internal static void Connect(LoadBalancingClient client)
		{
			Remove(client);
			client.CurrentRoom = null;
			if (!Reachable)
			{
				client.State = ClientState.Disconnected;
				client.OnStatusChanged(StatusCode.ExceptionOnConnect);
				return;
			}
			online.Add(client);
			client.State = ClientState.ConnectedToMaster;
			client.OnStatusChanged(StatusCode.Connect);
		}

		internal static void Register(LoadBalancingClient client)
		{
			if (!clients.Contains(client)) clients.Add(client);
		}

		internal static void Disconnect(LoadBalancingClient client)
		{
			Remove(client);
			client.CurrentRoom = null;
			client.State = ClientState.Disconnected;
			client.OnStatusChanged(StatusCode.Disconnect);
		}

		internal static void JoinLobby(LoadBalancingClient client)
		{
			if (!online.Contains(client)) return;
			if (!lobby.Contains(client)) lobby.Add(client);
			client.State = ClientState.JoinedLobby;
			client.OnOperationResponse(OperationCode.JoinLobby, ErrorCode.Ok);
			SendRoomList(client);
		}

		internal static void CreateRoom(LoadBalancingClient client, string name, byte maxPlayers, Hashtable properties)
		{
			if (games.ContainsKey(name))
			{
				Fail(client, OperationCode.CreateGame, ErrorCode.GameIdAlreadyExists);
				return;
			}
			Game game = new Game { Room = new Room { Name = name, MaxPlayers = maxPlayers } };
			if (properties != null) game.Room.CustomProperties = new Hashtable(properties);
			games[name] = game;
			Enter(client, game, OperationCode.CreateGame);
		}

		/// <summary>A null name joins the first open room with a free place.</summary>
		internal static void JoinRoom(LoadBalancingClient client, string name)
		{
			OperationCode operation = name == null ? OperationCode.JoinRandomGame : OperationCode.JoinGame;
			Game game = name == null
				? games.Values.FirstOrDefault(g => g.Clients.Count < g.Room.MaxPlayers)
				: games.ContainsKey(name) ? games[name] : null;
			if (game == null)
				Fail(client, operation, name == null ? ErrorCode.NoRandomMatchFound : ErrorCode.GameDoesNotExist);
			else if (game.Clients.Count >= game.Room.MaxPlayers)
				Fail(client, operation, ErrorCode.GameFull);
			else
				Enter(client, game, operation);
		}

		internal static void LeaveRoom(LoadBalancingClient client)
		{
			Leave(client);
			client.CurrentRoom = null;
			client.State = ClientState.ConnectedToMaster;
			client.OnOperationResponse(OperationCode.Leave, ErrorCode.Ok);
		}

		internal static bool RaiseEvent(LoadBalancingClient client, byte eventCode, object data)
		{
			Game game = GameOf(client);
			if (game == null) return false;
			Tell(game, client, eventCode, data, IdOf(game, client));
			return true;
		}

		internal static bool SetRoomProperties(LoadBalancingClient client, Hashtable properties)
		{
			Game game = GameOf(client);
			if (game == null) return false;
			foreach (System.Collections.DictionaryEntry entry in properties) game.Room.CustomProperties[entry.Key] = entry.Value;
			// Unlike Photon, which sends every player in the room a properties-changed event, this
			// stub tells no one in the room of the change; only clients in the lobby hear of it,
			// through a new room list.
			RoomsChanged();
			return true;
		}

		private static void Fail(LoadBalancingClient client, OperationCode operation, short returnCode)
		{
			if (!online.Contains(client)) return;
			client.State = lobby.Contains(client) ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
			client.OnOperationResponse(operation, returnCode);
		}

		private static void Enter(LoadBalancingClient client, Game game, OperationCode operation)
		{
			if (!online.Contains(client)) return;
			lobby.Remove(client);
			int id = ++game.LastId;
			game.Room.Players[id] = new Player { ID = id, IsMasterClient = game.Clients.Count == 0, CustomProperties = client.LocalPlayer.CustomProperties };
			game.Clients[id] = client;
			client.CurrentRoom = game.Room.Copy();
			client.LocalPlayer = client.CurrentRoom.Players[id];
			client.State = ClientState.Joined;
			client.OnOperationResponse(operation, ErrorCode.Ok);
			Tell(game, client, EventCode.Join, null, id);
			RoomsChanged();
		}

		private static void Remove(LoadBalancingClient client)
		{
			online.Remove(client);
			lobby.Remove(client);
			Leave(client);
		}

		private static void Leave(LoadBalancingClient client)
		{
			Game game = GameOf(client);
			if (game == null) return;
			int id = IdOf(game, client);
			game.Clients.Remove(id);
			game.Room.Players.Remove(id);
			if (game.Clients.Count == 0)
			{
				games.Remove(game.Room.Name);
			}
			else
			{
				if (!game.Room.Players.Values.Any(p => p.IsMasterClient)) game.Room.Players[game.Clients.Keys.Min()].IsMasterClient = true;
				Tell(game, null, EventCode.Leave, null, id);
			}
			RoomsChanged();
		}

		/// <summary>Queues the event for every other player of the game, with the room as it is now.</summary>
		private static void Tell(Game game, LoadBalancingClient sender, byte eventCode, object data, int actorNr)
		{
			foreach (KeyValuePair<int, LoadBalancingClient> pair in game.Clients)
			{
				if (pair.Value == sender) continue;
				LoadBalancingClient client = pair.Value;
				int id = pair.Key;
				Room room = game.Room.Copy();
				object copy = data is System.Collections.Hashtable h ? h.Clone() : data;
				client.Inbox.Enqueue(() => {
					if (!game.Clients.ContainsValue(client)) return;
					client.CurrentRoom = room;
					client.LocalPlayer = room.Players[id];
					client.OnEvent(eventCode, copy, actorNr);
				});
			}
		}

		private static void RoomsChanged()
		{
			foreach (LoadBalancingClient client in lobby) SendRoomList(client);
		}

		private static void SendRoomList(LoadBalancingClient client)
		{
			Dictionary<string, Room> rooms = games.ToDictionary(pair => pair.Key, pair => pair.Value.Room.Copy());
			client.Inbox.Enqueue(() => {
				if (!lobby.Contains(client)) return;
				client.RoomInfoList = rooms;
				client.OnEvent(EventCode.GameList, null, 0);
			});
		}

		private static Game GameOf(LoadBalancingClient client)
		{
			return games.Values.FirstOrDefault(g => g.Clients.ContainsValue(client));
		}

		private static int IdOf(Game game, LoadBalancingClient client)
		{
			return game.Clients.First(pair => pair.Value == client).Key;
		}
	}
}
