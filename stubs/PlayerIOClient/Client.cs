// Stand-in for the Player.IO client session and its Multiplayer and PayVault services: rooms come from the in-process server stand-in that Multiplayer.Server names; no shop answers.
using System.Collections.Generic;

namespace PlayerIOClient
{
	public class RoomInfo
	{
		public string Id { get; set; }
		public string RoomType { get; set; }
		public int OnlineUsers { get; set; }
		public Dictionary<string, string> RoomData { get; set; }
	}

	public class Client
	{
		public string ConnectUserId { get; private set; }
		public Multiplayer Multiplayer { get; private set; }
		public PayVault PayVault { get; private set; }

		internal Client(string connectUserId)
		{
			ConnectUserId = connectUserId;
			Multiplayer = new Multiplayer(connectUserId);
			PayVault = new PayVault();
		}
	}

	// The server side of the stand-in: the rooms a room type names, in process. Whoever starts the server stand-in sets Multiplayer.Server.
	public interface IRoomServer
	{
		// Joins the room, creating it when create is set; null when no room of that type is served here.
		Connection Join(string connectUserId, string roomId, string roomType, bool create, Dictionary<string, string> roomData, Dictionary<string, string> joinData);
		// Null when no room of that type is served here.
		RoomInfo[] ListRooms(string roomType, Dictionary<string, string> searchCriteria);
	}

	public class Multiplayer
	{
		public static IRoomServer Server { get; set; }

		readonly string _connectUserId;

		internal Multiplayer(string connectUserId)
		{
			_connectUserId = connectUserId;
		}

		static PlayerIOError NoServer()
		{
			return new PlayerIOError(ErrorCode.UnknownRoom, "No game server is available");
		}

		public void CreateJoinRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData, Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
		{
			Answer(Server == null ? null : Server.Join(_connectUserId, roomId, roomType, true, roomData, joinData), successCallback, errorCallback);
		}

		public void JoinRoom(string roomId, Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
		{
			Answer(Server == null ? null : Server.Join(_connectUserId, roomId, null, false, null, joinData), successCallback, errorCallback);
		}

		public void ListRooms(string roomType, Dictionary<string, string> searchCriteria, int resultLimit, int resultOffset, Callback<RoomInfo[]> successCallback, Callback<PlayerIOError> errorCallback = null)
		{
			Answer(Server == null ? null : Server.ListRooms(roomType, searchCriteria), successCallback, errorCallback);
		}

		static void Answer<T>(T result, Callback<T> successCallback, Callback<PlayerIOError> errorCallback) where T : class
		{
			if (result == null)
			{
				if (errorCallback != null)
					errorCallback(NoServer());
			}
			else if (successCallback != null)
				successCallback(result);
		}
	}

	public class PayVault
	{
		// Billing stand-in: nothing is ever paid for.
		public void GetBuyCoinsInfo(string provider, Dictionary<string, string> purchaseArguments, Callback<Dictionary<string, string>> successCallback, Callback<PlayerIOError> errorCallback)
		{
			if (errorCallback != null)
				errorCallback(new PlayerIOError(ErrorCode.NotEnoughCoins, "Payments are not available"));
		}
	}
}
