// The web-service stand-in's other commands: server time, player counts, load balancing, leaderboards, seasonal and network settings, addressed strings, chat.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace GameServers
{
	partial class WebServiceRoom
	{
		object[] GetServerTime()
		{
			return new object[] { DateTime.UtcNow.ToString(CultureInfo.InvariantCulture) };
		}

		object[] GetOnlinePlayerCounts()
		{
			return Counted(Data("GetOnlinePlayerCounts"), name => name, count => count.GetUInt32());
		}

		object[] GetLobbyPlayerCounts()
		{
			return Counted(Data("GetLobbyPlayerCounts"), tier => uint.Parse(tier), count => count.GetUInt32());
		}

		// Per tier from 1, its lobbies; then the megabot rank split.
		object[] LoadLoadBalancingData()
		{
			JsonElement data = Data("LoadLoadBalancingData");
			List<object> reply = new List<object> { data.GetProperty("TierLobbies").GetArrayLength() };
			foreach (JsonElement lobbies in data.GetProperty("TierLobbies").EnumerateArray())
			{
				reply.Add(lobbies.GetArrayLength());
				foreach (JsonElement lobby in lobbies.EnumerateArray())
					reply.Add(lobby.GetUInt32());
			}
			reply.Add(data.GetProperty("MegabotRankSplit").GetSingle());
			return reply.ToArray();
		}

		object[] LeaderboardGetRangeNames()
		{
			return Table("LeaderboardGetRangeNames");
		}

		// The asked tier, the player first in a range of his own.
		object[] LeaderboardGetPlayerRangeAndRank()
		{
			return new object[] { Request.GetUInt(0), 0u, 0u, 0u, 0u, 1, User, Score(User) };
		}

		// The asked tier, each friend's score in the order asked, the player's own last.
		object[] LeaderboardGetFriendScores()
		{
			int friends = Request.GetInt(1);
			List<object> reply = new List<object> { Request.GetUInt(0), friends + 1 };
			for (uint i = 0; i < friends; i++)
				reply.Add(Score(Request.GetString(2 + i)));
			reply.Add(Score(User));
			return reply.ToArray();
		}

		uint Score(string user)
		{
			return uint.Parse(Store.Get(user, "leaderboardScore", "0"));
		}

		object[] LoadHoliday()
		{
			return new object[] { Data("LoadHoliday").GetInt32() };
		}

		// The send-attempt limits only when poor connections are dropped.
		object[] LoadNetworkSettings()
		{
			JsonElement data = Data("LoadNetworkSettings");
			bool poorConnectionDisconnect = data.GetProperty("PoorConnectionDisconnect").GetBoolean();
			List<object> reply = new List<object> { data.GetProperty("ChatMaxCharCount").GetInt32(), data.GetProperty("MaxConnectionAttempts").GetInt32(), poorConnectionDisconnect };
			if (poorConnectionDisconnect)
				reply.AddRange(new object[] { data.GetProperty("MaxSendAttempts").GetInt32(), data.GetProperty("MaxAvgSendAttempts").GetInt32(), data.GetProperty("AvgSendAttemptsResilience").GetInt32() });
			reply.Add(data.GetProperty("TimeoutTime").GetInt32());
			return reply.ToArray();
		}

		object[] LoadAddrStrings()
		{
			return Counted(Data("LoadAddrStrings"), id => int.Parse(id), text => text.GetString());
		}

		// The ignored players' ids, one a line, as the chat's ignore list holds them.
		object[] LoadChatIgnores()
		{
			List<string> ignores = Store.GetLines(User, "chatIgnores");
			List<object> reply = new List<object> { ignores.Count };
			reply.AddRange(ignores);
			return reply.ToArray();
		}

		object[] LoadLobbySettingsMaxUsers()
		{
			return new object[] { Data("LoadLobbySettingsMaxUsers").GetInt32() };
		}

		// A count, then the data entry's (key, value) pairs.
		static object[] Counted(JsonElement entry, Func<string, object> key, Func<JsonElement, object> value)
		{
			List<object> reply = new List<object> { 0 };
			foreach (JsonProperty pair in entry.EnumerateObject())
			{
				reply.Add(key(pair.Name));
				reply.Add(value(pair.Value));
			}
			reply[0] = (reply.Count - 1) / 2;
			return reply.ToArray();
		}
	}
}
