// Stand-in for the Player.IO client session and its Multiplayer and PayVault services; no game server or shop answers.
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
			Multiplayer = new Multiplayer();
			PayVault = new PayVault();
		}
	}

	public class Multiplayer
	{
		static PlayerIOError NoServer()
		{
			return new PlayerIOError(ErrorCode.UnknownRoom, "No game server is available");
		}

		public void CreateJoinRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData, Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
		{
			if (errorCallback != null)
				errorCallback(NoServer());
		}

		public void JoinRoom(string roomId, Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
		{
			if (errorCallback != null)
				errorCallback(NoServer());
		}

		public void ListRooms(string roomType, Dictionary<string, string> searchCriteria, int resultLimit, int resultOffset, Callback<RoomInfo[]> successCallback, Callback<PlayerIOError> errorCallback = null)
		{
			if (errorCallback != null)
				errorCallback(NoServer());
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
