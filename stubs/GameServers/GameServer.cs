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
		public SocialServer Social { get; private set; }

		// The store folder: RC15_SERVER_STORE, else ServerStore in the engine's persistent-data folder.
		public static GameServer Start()
		{
			string folder = Environment.GetEnvironmentVariable("RC15_SERVER_STORE");
			if (string.IsNullOrEmpty(folder))
				folder = Path.Combine(UnityEngine.Application.persistentDataPath, "ServerStore");
			GameServer server = new GameServer
			{
				Store = new Store(folder),
				Data = new ServerData(Path.Combine(AppContext.BaseDirectory, "ServerData.json"))
			};
			server.Social = new SocialServer(server.Store, folder);
			Multiplayer.Server = server;
			PhotonPeer.Server = server.Social;
			return server;
		}

		public Connection Join(string connectUserId, string roomId, string roomType, bool create, Dictionary<string, string> roomData, Dictionary<string, string> joinData)
		{
			Room room;
			if (!_rooms.TryGetValue(roomId, out room))
			{
				Func<Room> make;
				if (!create || roomType == null || !roomTypes.TryGetValue(roomType, out make))
					return null;
				room = make();
				room.Open(this, roomId, roomType, roomData);
				_rooms[roomId] = room;
			}
			return room.Join(connectUserId, joinData);
		}

		// The rooms of a type served here; a chat room counts its players.
		public RoomInfo[] ListRooms(string roomType, Dictionary<string, string> searchCriteria)
		{
			if (roomType == null || !roomTypes.ContainsKey(roomType))
				return null;
			return _rooms.Values.Where(room => room.RoomType == roomType)
				.Select(room => new RoomInfo { Id = room.Id, RoomType = roomType, OnlineUsers = room is ChatRoom chat ? chat.OnlineUsers : 0, RoomData = room.RoomData }).ToArray();
		}
	}
}
