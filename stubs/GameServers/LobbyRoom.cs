// Stand-in for the game's matchmaking lobby ("TierScalingLobby2" rooms): one room a game mode and lobby tier. A player who registers is sent at once to the
// battle server stand-in with his current garage robot, alone: the lobby fills no team. A platoon member waits until as many members of his platoon
// (the leader and size that his register message names) are registered in the room, then each is sent alone as a player is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayerIOClient;

namespace GameServers
{
	public sealed class LobbyRoom : Room
	{
		public const string ROOM_TYPE = "TierScalingLobby2";

		// The lobbies' modes: a Normal lobby takes the battle arena modes, a ClassicMode one the classic, boss and mega boss modes.
		static readonly GameModeType[] modes = { GameModeType.Normal, GameModeType.ClassicMode, GameModeType.MatchMode };

		// The lobby ids, "Lobby_<lobby tier>_<mode>", for the lobby tiers of the load balancing data.
		internal static IEnumerable<KeyValuePair<string, Dictionary<string, string>>> Lobbies(ServerData data)
		{
			SortedSet<uint> lobbyTiers = new SortedSet<uint>();
			foreach (JsonElement lobbies in data["LoadLoadBalancingData"].GetProperty("TierLobbies").EnumerateArray())
				foreach (JsonElement lobby in lobbies.EnumerateArray())
					lobbyTiers.Add(lobby.GetUInt32());
			foreach (uint lobbyTier in lobbyTiers)
				foreach (GameModeType mode in modes)
					yield return new KeyValuePair<string, Dictionary<string, string>>("Lobby_" + lobbyTier + "_" + mode, new Dictionary<string, string>
					{
						{ "gameModeType", mode.ToString() },
						{ "lobbyTier", lobbyTier.ToString() },
						{ "creationDate", DateTime.Now.ToString(new CultureInfo("en-US", false)) },
					});
		}

		uint LobbyTier { get { return uint.Parse(RoomData["lobbyTier"]); } }

		// The platoon members registered here and waiting for their platoon, with their register messages.
		readonly Dictionary<RoomPlayer, Message> _waiting = new Dictionary<RoomPlayer, Message>();

		protected override void OnMessage(RoomPlayer player, Message message)
		{
			switch (message.Type)
			{
				// No ranked periods; every mode open from tier 1, no cool-downs.
				case "GetLobbyValues":
					player.Send("UpdateRankedBattle", 0, 0, 0f);
					player.Send("UpdateBossBattle", 1u, 0, 0, 0, 1u);
					player.Send("RoomCreationTime", RoomData["creationDate"]);
					break;
				// First in a queue of one, no wait; a platoon member (leader and size after the mode) waits for the rest of his platoon.
				case "RegisterInGame":
					player.Send("Registered");
					player.Send("PersonalLobbyData", 1, 1, 0, LobbyTier, 0);
					_waiting[player] = message;
					string leader = Leader(message);
					List<RoomPlayer> platoon = _waiting.Keys.Where(other => other == player || leader != null && Leader(_waiting[other]) == leader).ToList();
					if (platoon.Count < (leader != null ? message.GetInt(2) : 1))
						break;
					foreach (RoomPlayer member in platoon)
					{
						member.Send(GameServerData(member, _waiting[member]));
						_waiting.Remove(member);
					}
					break;
				case "DeregisterFromGame":
					_waiting.Remove(player);
					player.Send("Deregistered");
					break;
			}
		}

		static string Leader(Message register)
		{
			return register.Count > 1 ? register.GetString(1) : null;
		}

		protected override void OnLeave(RoomPlayer player)
		{
			_waiting.Remove(player);
		}

		// The battle: a stock map, the battle server's address, the player on team 0, the robot switcher where he has chosen alternative robots (on, and the
		// garage bay number of each of his robots, his current one first), the flag word of the client's defaults (not ranked, day, radar and spotting on),
		// the mode asked for (or the lobby's choice RC15_LOBBY_MODE, e.g. TDM, CTF, where it is set), the lobby tier, and the data file's stock robot as the team base
		// and fusion tower models where the mode has them.
		Message GameServerData(RoomPlayer player, Message register)
		{
			string chosen = Environment.GetEnvironmentVariable("RC15_LOBBY_MODE");
			GameModeType mode = chosen != null ? Enum.Parse<GameModeType>(chosen) : (GameModeType)register.GetUInt(0);
			byte[] model = GameModeUtil.IsBattleArenaStyle(mode) ? Server.Data["NewPlayerGarage"].GetProperty("robot").GetBytesFromBase64() : new byte[0];
			Garage garage = Garage.Load(Server, player.Name);
			int[] alternatives = Alternatives(player);
			List<object> values = new List<object> { CustomMaps.VanillaMaps[1], "127.0.0.1", (int)Server.BattlePort, 1, PlayerData(player, garage, alternatives), alternatives.Any() };
			if (alternatives.Any())
				values.AddRange(alternatives.Prepend((int)garage.Current).Select(slot => (object)(slot + 1)));
			values.AddRange(new object[] { 12u, (uint)mode, LobbyTier, model, model });
			return Message.Create("GameServerData", values.ToArray());
		}

		// The garage slots of the alternative robots that the player chose in the garage (the web service's store), in their order.
		int[] Alternatives(RoomPlayer player)
		{
			string chosen = Server.Store.Get(player.Name, "altMachines");
			return chosen == null ? new int[0] : JsonSerializer.Deserialize<int[]>(chosen).Where(slot => slot >= 0).ToArray();
		}

		// The player's entry as PlayerDataDependency reads it: his current garage slot's robot, the lobby tier, rank 0, team 0, no platoon, no weapon or class,
		// not a boss, not premium, then his alternative robots (name, no class, robot).
		byte[] PlayerData(RoomPlayer player, Garage garage, int[] alternatives)
		{
			GarageSlot slot = garage.CurrentSlot;
			using (MemoryStream stream = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				writer.Write(player.Name);
				writer.Write(slot.Name);
				writer.Write(slot.Name);
				writer.Write((byte)LobbyTier);
				writer.Write((byte)LobbyTier);
				writer.Write(0f);
				writer.Write((byte)0);
				writer.Write((byte)255);
				writer.Write((byte)WeaponCategory.NotAWeapon);
				writer.Write((byte)0);
				writer.Write((byte)0);
				writer.Write((byte)0);
				writer.Write((byte)0);
				writer.Write(slot.Robot.Length);
				writer.Write(slot.Robot);
				writer.Write((byte)alternatives.Length);
				foreach (int alternative in alternatives)
				{
					writer.Write(garage.Slots[alternative].Name);
					writer.Write((byte)0);
					writer.Write(garage.Slots[alternative].Robot.Length);
					writer.Write(garage.Slots[alternative].Robot);
				}
				writer.Flush();
				return stream.ToArray();
			}
		}
	}
}
