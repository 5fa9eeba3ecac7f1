// Stand-in for the game's "WebService" room: each command gets a reply of its own type, laid out as the client reads it, then the request's guid.
// A command is served by the method of its name (WebServiceRoom.*.cs); it keeps what the player saves in the store and reads the rest from ServerData.json.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using PlayerIOClient;

namespace GameServers
{
	// A command the server refuses: the client gets a "ServiceError" with this reason.
	public sealed class ServiceRefusal : Exception
	{
		public ServiceRefusal(string reason) : base(reason) { }
	}

	public sealed partial class WebServiceRoom : Room
	{
		RoomPlayer _player;
		Message _request;

		// The signed-in player's name and the store keys under it.
		string User { get { return _player.Name; } }
		Store Store { get { return Server.Store; } }

		JsonElement Data(string name)
		{
			return Server.Data[name];
		}

		// A block of the reply as the client reads tech points and cube counts: the count, then each key and value.
		static List<object> Pairs(Dictionary<uint, uint> pairs)
		{
			List<object> reply = new List<object> { pairs.Count };
			foreach (KeyValuePair<uint, uint> pair in pairs)
				reply.AddRange(new object[] { pair.Key, pair.Value });
			return reply;
		}

		// A data entry's values in order, rows and their named fields flattened: bool and string as they are, numbers as double, which the message's number getters convert.
		static void AddValues(List<object> reply, JsonElement value)
		{
			if (value.ValueKind == JsonValueKind.Array)
				foreach (JsonElement item in value.EnumerateArray())
					AddValues(reply, item);
			else if (value.ValueKind == JsonValueKind.Object)
				foreach (JsonProperty field in value.EnumerateObject())
					AddValues(reply, field.Value);
			else if (value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False)
				reply.Add(value.GetBoolean());
			else if (value.ValueKind == JsonValueKind.String)
				reply.Add(value.GetString());
			else
				reply.Add(value.GetDouble());
		}

		// The player's wallet in the store, soft currency (robits) then hard currency (galaxy cash); a new player's comes from the data file.
		uint[] Wallet()
		{
			string wallet = Store.Get(User, "wallet");
			if (wallet == null)
				return new uint[] { Data("NewPlayerWallet")[0].GetUInt32(), Data("NewPlayerWallet")[1].GetUInt32() };
			string[] amounts = wallet.Split(' ');
			return new uint[] { uint.Parse(amounts[0]), uint.Parse(amounts[1]) };
		}

		// Takes the amount from the wallet's currency (0 soft, 1 hard) when it covers it; false, and nothing taken, when it doesn't.
		bool Spend(int currency, uint amount)
		{
			uint[] wallet = Wallet();
			if (wallet[currency] < amount)
				return false;
			wallet[currency] -= amount;
			Store.Set(User, "wallet", wallet[0] + " " + wallet[1]);
			return true;
		}

		// The request's values, the guid that the client appends last left out.
		Message Request { get { return _request; } }
		uint RequestCount { get { return _request.Count - 1; } }

		protected override void OnMessage(RoomPlayer player, Message message)
		{
			string guid = message.GetString(message.Count - 1);
			MethodInfo command = GetType().GetMethod(message.Type, BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes);
			Message reply;
			if (command == null)
				reply = Message.Create("ServiceError", "The web service here does not serve " + message.Type);
			else
			{
				_player = player;
				_request = message;
				try
				{
					reply = Message.Create(message.Type, (object[])command.Invoke(this, null));
				}
				catch (TargetInvocationException e) when (e.InnerException is ServiceRefusal)
				{
					reply = Message.Create("ServiceError", e.InnerException.Message);
				}
			}
			reply.Add(guid);
			player.Send(reply);
		}
	}
}
