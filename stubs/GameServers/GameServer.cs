// Stand-in for the game's servers, in process: the Player.IO rooms the client joins and the social server its Photon peer connects to. Not the real server: it keeps what the player saves and answers the rest plainly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using PlayerIOClient;

namespace GameServers
{
	public sealed class GameServer : IRoomServer
	{
		// The room types served here, each made per room id.
		static readonly Dictionary<string, Func<Room>> roomTypes = new Dictionary<string, Func<Room>>
		{
			{ "WebService", () => new WebServiceRoom() },
			{ "PlayerRoom", () => new Room() },
			{ LobbyRoom.ROOM_TYPE, () => new LobbyRoom() },
			{ "SocialEvents", () => new SocialEventRoom() },
			{ "ChatMothership", () => new ChatRoom() },
			{ "ChatSimulation", () => new ChatRoom() },
			{ "ChatPlatoon", () => new ChatRoom() },
			{ "ChatPrivate", () => new ChatRoom() },
		};

		readonly Dictionary<string, Room> _rooms = new Dictionary<string, Room>();

		// The rooms open here, for a lookup of the players across them.
		public IEnumerable<Room> Rooms { get { return _rooms.Values; } }

		public Store Store { get; private set; }
		public ServerData Data { get; private set; }
		public ushort BattlePort { get; private set; }
		public BattleServer Battle { get; private set; }
		public SocialServer Social { get; private set; }

		// The store folder: RC15_SERVER_STORE, else ServerStore in the engine's persistent-data folder. The battle server listens on RC15_BATTLE_PORT, else 4296.
		public static GameServer Start()
		{
			string port = Environment.GetEnvironmentVariable("RC15_BATTLE_PORT");
			string folder = Environment.GetEnvironmentVariable("RC15_SERVER_STORE");
			if (string.IsNullOrEmpty(folder))
				folder = Path.Combine(UnityEngine.Application.persistentDataPath, "ServerStore");
			GameServer server = new GameServer
			{
				Store = new Store(folder),
				Data = new ServerData(Path.Combine(AppContext.BaseDirectory, "ServerData.json")),
				BattlePort = string.IsNullOrEmpty(port) ? (ushort)4296 : ushort.Parse(port),
				Battle = new BattleServer()
			};
			server.Battle.Start(server.BattlePort, BattleServer.MAX_PLAYERS);
			server.Social = new SocialServer(server.Store, LobbyRoom.Lobbies(server.Data).First().Key);
			Multiplayer.Server = server;
			PhotonPeer.Server = server.Social;
			return server;
		}

		public Connection Join(string connectUserId, string roomId, string roomType, bool create, Dictionary<string, string> roomData, Dictionary<string, string> joinData)
		{
			Room room;
			if (!_rooms.TryGetValue(roomId, out room) && (!create || (room = Open(roomId, roomType, roomData)) == null))
				return null;
			return room.Join(connectUserId, joinData);
		}

		Room Open(string roomId, string roomType, Dictionary<string, string> roomData)
		{
			Func<Room> make;
			if (roomType == null || !roomTypes.TryGetValue(roomType, out make))
				return null;
			Room room = make();
			room.Open(this, roomId, roomType, roomData);
			_rooms[roomId] = room;
			return room;
		}

		// The lobbies, opened when first listed, and the rooms open of a chat type, or the web service's (one a signed-in player), with their players'
		// counts; no other room type is listed.
		public RoomInfo[] ListRooms(string roomType, Dictionary<string, string> searchCriteria)
		{
			if (roomType != null && (roomType.StartsWith("Chat") || roomType == "WebService"))
				return _rooms.Values.Where(room => room.RoomType == roomType)
					.Select(room => new RoomInfo { Id = room.Id, RoomType = roomType, OnlineUsers = room.PlayerCount, RoomData = room.RoomData }).ToArray();
			if (roomType != LobbyRoom.ROOM_TYPE)
				return null;
			List<RoomInfo> rooms = new List<RoomInfo>();
			foreach (KeyValuePair<string, Dictionary<string, string>> lobby in LobbyRoom.Lobbies(Data))
			{
				Room room;
				if (!_rooms.TryGetValue(lobby.Key, out room))
					room = Open(lobby.Key, roomType, lobby.Value);
				int players = room.PlayerCount;
				rooms.Add(new RoomInfo { Id = room.Id, RoomType = roomType, OnlineUsers = players, RoomData = new Dictionary<string, string>(room.RoomData) { { "playerCount", players.ToString() } } });
			}
			return rooms.ToArray();
		}
	}
}
