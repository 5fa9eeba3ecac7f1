// Stand-in for a room of the game's servers: the players in it and the messages between them; a plain room takes its players and answers nothing.
using System.Collections.Generic;
using PlayerIOClient;

namespace GameServers
{
	public class RoomPlayer
	{
		// The sign-in service's prefix of a simple user's id; the player's name follows it.
		internal const string SIMPLE_USER_PREFIX = "simple";

		internal Connection Connection;

		public string ConnectUserId { get; internal set; }
		public Dictionary<string, string> JoinData { get; internal set; }

		public string Name
		{
			get { return ConnectUserId.StartsWith(SIMPLE_USER_PREFIX) ? ConnectUserId.Substring(SIMPLE_USER_PREFIX.Length) : ConnectUserId; }
		}

		public void Send(Message message)
		{
			Connection.Deliver(message);
		}

		public void Send(string type, params object[] values)
		{
			Send(Message.Create(type, values));
		}
	}

	public class Room
	{
		protected readonly List<RoomPlayer> Players = new List<RoomPlayer>();

		public string Id { get; private set; }
		public string RoomType { get; private set; }
		public Dictionary<string, string> RoomData { get; private set; }
		protected GameServer Server { get; private set; }
		internal int PlayerCount { get { return Players.Count; } }

		internal void Open(GameServer server, string id, string roomType, Dictionary<string, string> roomData)
		{
			Server = server;
			Id = id;
			RoomType = roomType;
			RoomData = roomData ?? new Dictionary<string, string>();
		}

		internal Connection Join(string connectUserId, Dictionary<string, string> joinData)
		{
			RoomPlayer player = new RoomPlayer { ConnectUserId = connectUserId, JoinData = joinData ?? new Dictionary<string, string>() };
			player.Connection = new Connection(message => OnMessage(player, message), () => { Players.Remove(player); OnLeave(player); });
			Players.Add(player);
			OnJoin(player);
			return player.Connection;
		}

		protected virtual void OnJoin(RoomPlayer player) { }
		protected virtual void OnMessage(RoomPlayer player, Message message) { }
		protected virtual void OnLeave(RoomPlayer player) { }
	}
}
