// The progression and battle-result commands of the web-service stand-in: the static tables, the player's tech points and tech-tree unlocks, what the battles report.
using System.Collections.Generic;
using System.Text.Json;

namespace GameServers
{
	partial class WebServiceRoom
	{
		object[] Values(string name)
		{
			List<object> reply = new List<object>();
			AddValues(reply, Data(name));
			return reply.ToArray();
		}

		// A table entry as its parser reads it: the count of rows, then each row's values.
		object[] Table(string name)
		{
			List<object> reply = new List<object> { Data(name).GetArrayLength() };
			AddValues(reply, Data(name));
			return reply.ToArray();
		}

		// The tech points per tier (0: the uber points); a new player's come from the data file.
		Dictionary<uint, uint> TechPoints()
		{
			string stored = Store.Get(User, "techpoints");
			return stored == null ? Data("NewPlayerTechPoints").Deserialize<Dictionary<uint, uint>>() : JsonSerializer.Deserialize<Dictionary<uint, uint>>(stored);
		}


		object[] LoadTierData()
		{
			return Table("LoadTierData");
		}

		object[] LoadPlayerLevelData()
		{
			return Table("LoadPlayerLevelData");
		}

		object[] LoadOverclockerLevelData()
		{
			return Table("LoadOverclockerLevelData");
		}

		object[] RetrieveTechTreeLayout()
		{
			return Table("RetrieveTechTreeLayout");
		}

		object[] LoadOverclockerAdvancementData()
		{
			return Values("LoadOverclockerAdvancementData");
		}

		object[] LoadMegabotData()
		{
			return Values("LoadMegabotData");
		}

		object[] LoadPlayerLevel()
		{
			return new object[] { 0u };
		}

		object[] LoadTotalRPEarned()
		{
			return new object[] { 0u };
		}

		object[] RetrieveTechPoints()
		{
			List<object> reply = Pairs(TechPoints());
			reply.Add(Data("UberTechPointCost").GetUInt32());
			return reply.ToArray();
		}

		// Tier points given for uber points one for one, each costing the uber point's galaxy cash; refused when the points or the wallet don't cover it.
		object[] SaveTechPointsTransaction()
		{
			Dictionary<uint, uint> points = TechPoints();
			uint exchanged = 0;
			for (uint i = 1; i < 1 + 2 * Request.GetUInt(0); i += 2)
			{
				uint held;
				points.TryGetValue(Request.GetUInt(i), out held);
				if (held < Request.GetUInt(i + 1))
					throw new ServiceRefusal("Not enough tech points");
				points[Request.GetUInt(i)] = held - Request.GetUInt(i + 1);
				exchanged += Request.GetUInt(i + 1);
			}
			uint cost = exchanged * Data("UberTechPointCost").GetUInt32();
			if (!Spend(1, cost))
				throw new ServiceRefusal("Not enough galaxy cash");
			uint uber;
			points.TryGetValue(0, out uber);
			points[0] = uber + exchanged;
			Store.Set(User, "techpoints", JsonSerializer.Serialize(points));
			List<object> reply = Pairs(points);
			reply.AddRange(new object[] { Wallet()[1], cost, exchanged });
			return reply.ToArray();
		}

		object[] RetrieveUnlockedCubes()
		{
			string[] cubes = Store.Get(User, "unlockedcubes", string.Empty).Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
			List<object> reply = new List<object> { cubes.Length };
			foreach (string cube in cubes)
				reply.Add(uint.Parse(cube));
			return reply.ToArray();
		}

		// Pays the tech-tree node's cost from the tier the client names (0: uber points); a first value of 1 refuses what the points don't cover.
		object[] UnlockCube()
		{
			uint cost = uint.MaxValue;
			foreach (JsonElement node in Data("RetrieveTechTreeLayout").EnumerateArray())
				if (node[0].GetUInt32() == Request.GetUInt(0))
					cost = node[1].GetUInt32();
			Dictionary<uint, uint> points = TechPoints();
			uint held;
			points.TryGetValue(Request.GetUInt(1), out held);
			if (held < cost)
				return new object[] { 1 };
			points[Request.GetUInt(1)] = held - cost;
			Store.Set(User, "unlockedcubes", (Store.Get(User, "unlockedcubes", string.Empty) + " " + Request.GetUInt(0)).Trim());
			Store.Set(User, "techpoints", JsonSerializer.Serialize(points));
			List<object> reply = Pairs(points);
			reply.Insert(0, 0);
			return reply.ToArray();
		}

		object[] EnterGame()
		{
			Store.Set(User, "entergame", Request.GetBoolean(0) + " " + Request.GetBoolean(1) + " " + Request.GetBoolean(2));
			return new object[0];
		}

		// The last game's result (ResultType: 0 won, 1 lost) for LoadLastGameBonus; no reward.
		object[] ReportWin()
		{
			Store.Set(User, "lastresult", "0");
			return new object[] { 0u };
		}

		object[] ReportLose()
		{
			Store.Set(User, "lastresult", "1");
			return new object[0];
		}

		// No score is kept for the leaderboards: the last score, totals, ranges and ranks are zero.
		object[] AddLastBattleScore()
		{
			return new object[] { 0u, 0u, 0u, 0u, 0u, 0u, 0u };
		}

		// The stored result and tech points, no bonus: score, badges, accuracy, mastery, next MMR, game mode (Normal) and honour all zero, no badge images nor hero bonuses.
		object[] LoadLastGameBonus()
		{
			int result = int.Parse(Store.Get(User, "lastresult", "1"));
			List<object> reply = new List<object> { result, 0u, result == 0, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0u, 0f, 0u, false, 0u, 0u, 0u };
			reply.AddRange(Pairs(TechPoints()));
			reply.AddRange(new object[] { 0, 0, 0u, 0u });
			return reply.ToArray();
		}

		object[] RetrievePlayerStats()
		{
			return new object[] { 0 };
		}

		object[] GetBossBattleTier()
		{
			return new object[] { 1u };
		}

		// No cooldown for the challenge, megaboss and megabot battles.
		object[] GetLastBossBattleTime()
		{
			return new object[] { 0f, 0f, 0f };
		}
	}
}
