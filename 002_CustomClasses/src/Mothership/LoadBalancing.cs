/*
 * Chooses which PlayerIO lobby room the client should join from its robot tier, desired game mode,
 * platoon membership and boss mode, and decides whether the current lobby must be left. On
 * injection it requests load-balancing data and builds a tier-to-lobbies map plus its inverse.
 * Each room search first goes through RunWhenInitialised, a coroutine that polls until the map,
 * the current tier and any platoon or boss data are ready, then asks whether the tier is a megabot
 * tier. Listed rooms are then filtered by tier, game mode, kick cooldown and online users, and the
 * least-populated one is picked.
 */
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using LobbyServiceLayer.PlayerIO;
using SocialServiceLayer;

namespace Mothership {
	internal class LoadBalancing : IWaitForFrameworkDestruction, IInitialize, ILoadBalancing {

		#region Room Data Keys - increasingly used in multiple places
		/// <summary>
		/// Keys into a room's RoomData dictionary; this class reads GAME_MODE_TYPE, PLAYER_COUNT,
		/// SERVER_COUNT, KICK_COOLDOWN and CREATION_DATE.
		/// </summary>
		public class RoomDataKeys {
			public const string TIER_COUNTS = "tierCounts";
			public const string BATTLING_COUNTS = "battlingCounts";
			public const string PLAYER_COUNT = "playerCount";
			public const string SERVER_COUNT = "serverCount";
			public const string KICK_COOLDOWN = "kickCooldown";
			public const string LAST_BATTLE_TIME = "lastBattleTime";
			public const string CREATION_DATE = "creationDate";
			public const string GAMES_PLAYED_TODAY = "gamesPlayedToday";
			public const string SCALE_UP = "scaleUp";
			public const string SCALE_DOWN = "scaleDown";
			public const string IS_BOSS_MODE = "bossMode";
			public const string BOSS_ID = "bossId";
			public const string ANTI_BOSS_UPPER_TOLERANCE = "antiBossUpperTolerance";
			public const string ANTI_BOSS_LOWER_TOLERANCE = "antiBossLowerTolerance";
			public const string BOSS_COUNT = "bossCount";
			public const string GAME_MODE_TYPE = "gameModeType";
	
		}
		#endregion

		//Tier map for the load balancer, will be overridden on load:
		private bool _tierMapLoaded = false;
		/// <summary>
		/// Robot tier to the lobby tier numbers it may join, taken from the server response; the
		/// next field is its inverse, built in OnTierMapLoaded.
		/// </summary>
		private Dictionary<uint, List<uint>> _tierLobbyMap;
		private Dictionary<uint, List<uint>> _lobbyTierMap;

		/// <summary>
		/// Set by PlatoonUpdate and read only by RequiresRejoin.
		/// </summary>
		private bool _isInPlatoon;
		private string _platoonLobby;

		/// <summary>
		/// Both stay at float.MinValue until set, so IsAboveMegaRobotRankSplit is false before the
		/// first ranking change.
		/// </summary>
		private float _currentRobotRanking = float.MinValue;
		private float _megaRobotRankSplit = float.MinValue;
		/// <summary>
		/// True while a platoon request is in flight; WaitForInitialise keeps polling until it
		/// clears.
		/// </summary>
		private bool _waitingForPlatoonData;

		[Inject(true)]
		internal IRobotTier robotTier {private get; set;}

		[Inject(true)]
		internal IRobotRanking robotRanking {private get; set;}
		
		[Inject(true)]
		internal IServiceRequestFactory serviceFactory {private get; set;}

		[Inject(true)]
		internal BossBattle bossBattle {private get; set;}

		[Inject(true)]
		internal ISocialRequestFactory socialRequestFactory {private get; set;}

		[Inject(true)]
		internal DesiredGameMode desiredGameMode {private get; set;}

		public int GetLobbyCount()
		{
			// Both maps are only created in OnTierMapLoaded, so this and the next two methods need
			// the tier map loaded first.
			return this._lobbyTierMap.Count;
		}

		public List<uint> GetTiersInLobby(uint lobbyTier)
		{
			// The dictionary indexer throws KeyNotFoundException for a lobby tier not in the map;
			// IsLobbyInUse checks membership first.
			return this._lobbyTierMap[lobbyTier];
		}

		public bool IsLobbyInUse(uint lobbyTier)
		{
			return _lobbyTierMap.ContainsKey(lobbyTier);
		}

		public void OnDependenciesInjected () {
			_tierMapLoaded = false;
			// The listener is removed again in OnFrameworkDestroyed, so the two calls must stay
			// paired.
			robotRanking.AddCurrentRankingChangedListener(OnRankChanged);
			var request = serviceFactory.Create<ILoadLoadBalancingDataRequest>()
				.SetAnswer(new ServiceAnswer<LoadLoadBalancingDataResponse>(OnTierMapLoaded, OnLoadFailed));
			request.Execute();
		}

		public void OnFrameworkDestroyed() {
			robotRanking.RemoveCurrentRankingChangedListener(OnRankChanged);
		}

		void OnRankChanged(float rank, uint cpu) {
			_currentRobotRanking = rank;
		}

		/**
		 * Selects the best lobby for this client to connect to, given the desired game mode
		 * and the platoon data. The lobby name and its game mode are passed to onLobbyFound.
		 */
		public void FindBestLobby(PlayerIOClient.Client client, string roomType, Action<string, GameModeType> onLobbyFound) {
			// In the platoon branch the chosen room only supplies the game mode; the lobby name
			// passed on is always the platoon's idealLobby, and isMegabot is ignored (false is
			// passed). A null room there makes GetLobbyGameMode log and return ClassicMode.
			GetPlatoonData(platoon => {
				if(platoon.isInPlatoon) {
					RunWhenInitialised(platoon.tier, isMegabot => {
						client.Multiplayer.ListRooms(roomType, null, 0, 0, roomInfoArray => {
							var bestLobby = GetBestLobby(roomInfoArray, desiredGameMode.desiredMode, platoon.tier, false);
							try {
								onLobbyFound(platoon.idealLobby, GetLobbyGameMode(bestLobby));
							} catch(Exception e) {
								Utility.Console.LogError("onLobbyFound Exception. Platoon: true");
								Debug.LogException(e);
							}
						});
					});
				} else {
					if(desiredGameMode.desiredMode == GameModeType.Boss) {
						// Called before waiting; in boss mode WaitForInitialise then polls
						// bossBattleUpdatesPending before choosing.
						bossBattle.GetBossBattleTier();
					}
					
					// Tier and mode are captured now, so changes made while RunWhenInitialised
					// waits do not alter this search.
					var tier = this.robotTier.currentTier;
					var gameMode = desiredGameMode.desiredMode;
					RunWhenInitialised(tier, isMegabot => {
						client.Multiplayer.ListRooms(roomType, null, 0, 0, roomInfoArray => {
							var bestLobby = GetBestLobby(roomInfoArray, gameMode, tier, isMegabot);
							var lobbyGameModeType = GetLobbyGameMode(bestLobby);

							try {
								// When no room qualifies only a warning is logged and onLobbyFound
								// is never called.
								if(bestLobby != null) {
									onLobbyFound(bestLobby.Id, lobbyGameModeType);
								} else {
									Utility.Console.LogWarning("No suitable lobby found to connect to! Either the matchmaker is down or it's a different issue.");
								}
							} catch(Exception e) {
								Utility.Console.LogError("onLobbyFound Exception. Platoon: false");
								Debug.LogException(e);
							}
						}, error => {
						});
					});
				}
			});
		}

		static GameModeType GetLobbyGameMode(PlayerIOClient.RoomInfo bestLobby) {
			if(bestLobby == null) {
				Utility.Console.LogError("GetLobbyGameMode: bestLobby was null - returning default.");
				return GameModeType.ClassicMode;
			}
			
			// Enum.Parse throws if the key is missing or the text is not a GameModeType name;
			// IsCompatibleWithGameMode checks the key before calling this.
			return (GameModeType) Enum.Parse(typeof(GameModeType), bestLobby.RoomData[RoomDataKeys.GAME_MODE_TYPE]);
		}

		PlayerIOClient.RoomInfo GetBestLobby(PlayerIOClient.RoomInfo[] roomInfoArray, GameModeType desiredGameMode, uint tier, bool isMegabot) {
			return SelectBestLobbyForClient(roomInfoArray, desiredGameMode, tier, isMegabot);
		}

		public void GetBestLobbyForPlatoon(PlayerIOClient.Client client, GameModeType lobbyGameModeType, uint platoonTier, string roomType, Action<string> onComplete, Action<string> onBossLobbyRequired) {
			if(desiredGameMode.desiredMode == GameModeType.Boss) {
				bossBattle.GetBossBattleTier();
			}
			
			RunWhenInitialised(platoonTier, isMegabot =>{
				client.Multiplayer.ListRooms(roomType, null, 0, 0, roomInfoArray => {
					// The platoon's tier and the given game mode drive the choice, not the local
					// robot's current tier.
					var bestLobby = GetBestLobby(roomInfoArray, lobbyGameModeType, platoonTier, isMegabot);
					// The best lobby can be null when no room qualifies, and then null is passed
					// on in place of an Id.
					onComplete(bestLobby != null ? bestLobby.Id : null);
				}, error => {}
				);
			});
		}

		/// <summary>
		/// Always true before the tier map loads. In boss mode, rejoin unless the boss tier is
		/// loaded and the lobby matches both boss tier and mode; outside a platoon, rejoin on an
		/// empty name or a tier or mode mismatch; in a platoon, rejoin whenever the name differs
		/// from the platoon's ideal lobby.
		/// </summary>
		public bool RequiresRejoin(string currentLobbyName, GameModeType currentLobbyGameMode) {
			if(!_tierMapLoaded) {
				return true;
			}
			
			if(desiredGameMode.desiredMode == GameModeType.Boss) {
				return !bossBattle.bossBattleTierLoaded
					|| string.IsNullOrEmpty(currentLobbyName)
					|| !LobbyMatchesTier(currentLobbyName, bossBattle.bossBattleTier)
					|| !LobbyMatchesGameMode(desiredGameMode.desiredMode, currentLobbyGameMode);
			}

			if(!_isInPlatoon) {
				if(string.IsNullOrEmpty(currentLobbyName))
				{
					return true;
				}
				
				return !LobbyMatchesTier(currentLobbyName, robotTier.currentTier)
					|| !LobbyMatchesGameMode(desiredGameMode.desiredMode, currentLobbyGameMode);
			} else {
				if(currentLobbyName != _platoonLobby) {
					Utility.Console.LogError("Changing lobby to match platoon tier");
					return true;
				} else {
					return false;
				}
			}
		}

		public void PlatoonUpdate(Platoon platoon) {
			_isInPlatoon = platoon.isInPlatoon;
			_platoonLobby = platoon.idealLobby;
		}
		
		// Verifies whether the tier (passed in) is in the lobby (also passed in)
		private bool LobbyMatchesTier(string lobbyName, uint tier) {
			// Throws KeyNotFoundException when the tier has no entry in the tier map.
			var tiersInLobby = GetLobbiesForTier(tier);
			uint tierType = GetTierTypeFromLobbyName(lobbyName);

			return tiersInLobby.Contains(tierType);
		}

		/// <summary>
		/// The lobby tier is the second underscore-separated part: "Lobby_3_1" gives 3. A name with
		/// no underscore throws IndexOutOfRangeException and a non-numeric part throws
		/// FormatException.
		/// </summary>
		uint GetTierTypeFromLobbyName(string name) {
			string[] splitName = name.Split('_');
			return uint.Parse(splitName[1]);
		}

		private List<uint> GetLobbiesForTier(uint tier) {
			return this._tierLobbyMap[tier];
		}

		private string Custom_ConvertListToString<T>(List<T> items) {
			// Joins items with ", " between them: [1, 2, 3] gives "1, 2, 3"; an empty list gives
			// "".
			string s = "";
			for(int i = 0; i < items.Count; i++)
			{
				if(i+1 < items.Count)
				{
					s += items[i].ToString()+", ";
				}else{
					s += items[i].ToString();
				}
			}
			return s;
		}

		internal void DisconnectLobbyIfDead(PlayerIOClient.Client client, LobbyConnection connection, 
		                                    DateTime lastJoinedRoomCreationDate, string  lastJoinedRoomName, string roomType) {

			// With a null client or connection nothing happens and no rooms are listed.
			if(client != null && connection != null) {
				var tier = robotTier.currentTier;
				RunWhenInitialised(tier, isMegabot =>{
					client.Multiplayer.ListRooms(roomType, null, 0, 0, roomInfoArray => {
						DisconnectIfLobbyIfDead(connection, lastJoinedRoomCreationDate, lastJoinedRoomName, roomInfoArray);
					},
					error => {
					});
				});
			}
		}

		private void DisconnectIfLobbyIfDead(LobbyConnection connection, DateTime lastJoinedRoomCreationDate, 
		                                     string lastJoinedRoomName, PlayerIOClient.RoomInfo[] roomInfoArray) {
			// A listed room with the same Id but a later creation date is a recreated room, so the
			// joined instance is gone; a room that is not listed at all counts the same way.
			var disconnect = false;
			var found = false;
			foreach(var room in roomInfoArray) {
				if(lastJoinedRoomName == room.Id) {
					found = true;
					var newCreationDate = DeserialiseDateTimeString(room.RoomData[RoomDataKeys.CREATION_DATE]);
					
					if(newCreationDate > lastJoinedRoomCreationDate) {
						disconnect = true;
						break;
					}
				}
			}
			
			if(disconnect || !found) {
				Utility.Console.LogError("Got into dead lobby. Name: (Room listed: "+found+")" + lastJoinedRoomName);
				connection.Disconnect();
			}
		}

		public static DateTime DeserialiseDateTimeString(string creationDate) {
			// A fixed en-US culture makes parsing independent of the device locale; stored
			// creation dates must use a format this culture reads.
			return DateTime.Parse(creationDate, new CultureInfo("en-US", false));
		}

		/**
		 * Make sure all the dependencies are loaded before we attempt to find the best lobby,
		 * then find out whether the tier is a megabot tier.
		 */
		private void RunWhenInitialised(uint tier, Action<bool> onInitialised) {
			TaskRunner.Instance.Run(WaitForInitialise(tier, onInitialised));
		}
		
		private IEnumerator WaitForInitialise(uint tier, Action<bool> onInitialised) {
			// yield return null resumes once per TaskRunner step, so this polls every frame until
			// all three conditions clear.
			while(!_tierMapLoaded || !robotTier.CurrentTierLoaded() || _waitingForPlatoonData) {
				yield return null;
			}
			
			// Wait for bossBattleUpdatesPending to be false.
			while(desiredGameMode.desiredMode == GameModeType.Boss && bossBattle.bossBattleUpdatesPending) {
				yield return null;
			}
			
			// IsMegabot reports the result through the callback, so onInitialised may run later
			// rather than inside this coroutine.
			robotTier.IsMegabot(tier, onInitialised);
		}

		#region Tier Map

		private void OnTierMapLoaded(LoadLoadBalancingDataResponse loadLoadBalancingData) {
			// Example of the inversion below: tier map {1: [1, 2], 2: [2]} gives lobby map {1:
			// [1], 2: [1, 2]}.
			_tierLobbyMap = loadLoadBalancingData.lobbyTierMap;
			_megaRobotRankSplit = loadLoadBalancingData.megabotRobotRankSplit;
			
			_lobbyTierMap = new Dictionary<uint, List<uint>>();
			
			foreach(var kvp in _tierLobbyMap) {
				var tier = kvp.Key;
				var lobbies = kvp.Value;
				
				for(int i=0; i<lobbies.Count; i++) {
					if(!_lobbyTierMap.ContainsKey(lobbies[i])) {
						_lobbyTierMap.Add(lobbies[i], new List<uint>());
					}
					
					_lobbyTierMap[lobbies[i]].Add(tier);
				}
			}
			
			// Set only after both maps are complete, since WaitForInitialise and RequiresRejoin
			// rely on this flag.
			_tierMapLoaded = true;
		}

		private void OnLoadFailed(ServiceBehaviour behaviour) {
			// With the flag false, waiting coroutines keep polling and RequiresRejoin keeps
			// returning true.
			this._tierMapLoaded = false;
			ErrorWindow.ShowStandardErrorWindow(behaviour);
		}

		#endregion Tier Map

		#region Matchmaking

		private PlayerIOClient.RoomInfo SelectBestLobbyForClient(PlayerIOClient.RoomInfo[] roomInfoArray, GameModeType desiredGameModeType, uint myTier, bool isMegabot) {
			List<PlayerIOClient.RoomInfo> availableRooms;
			
			if(desiredGameModeType == GameModeType.Boss) {
				availableRooms = GetValidLobbiesClient(roomInfoArray, bossBattle.bossBattleTier, desiredGameModeType);
			} else if(isMegabot) {
				// For megabots at most one room is kept: the last valid room in server listing
				// order when the ranking is above the split, else the first.
				availableRooms = new List<PlayerIOClient.RoomInfo>();
				var megabotRooms = GetValidLobbiesClient(roomInfoArray, myTier, desiredGameModeType);
				
				if(megabotRooms.Count > 0) {
					if(IsAboveMegaRobotRankSplit()) {
						availableRooms.Add(megabotRooms[megabotRooms.Count-1]);
					} else {
						availableRooms.Add(megabotRooms[0]);
					}
				}
			} else {
				availableRooms = GetValidLobbiesClient(roomInfoArray, myTier, desiredGameModeType);
			}
			
			// predict whether there are any lobbies with room for this client's tier. 
			// If so, select one: 
			return GetBestLobbyClient(availableRooms);
		}
		
		private bool IsAboveMegaRobotRankSplit() {
			return _currentRobotRanking > _megaRobotRankSplit;
		}

		private List<PlayerIOClient.RoomInfo> GetValidLobbiesClient(PlayerIOClient.RoomInfo[] roomInfoArray, uint myTier, GameModeType gameModeType) {
			var lobbiesWithRoom = new List<PlayerIOClient.RoomInfo>();
			// A room must match the tier, match the game mode, not be on kick cooldown, and have
			// fewer than 45 online users.
			for (int i=0; i < roomInfoArray.Length; ++i) {
				if (IsCompatibleWithTier(roomInfoArray[i].Id, myTier) && 
				    IsCompatibleWithGameMode(roomInfoArray[i], gameModeType) && 
				    CanJoinRoomClient(roomInfoArray[i].RoomData) && roomInfoArray[i].OnlineUsers < 45) {
					lobbiesWithRoom.Add(roomInfoArray[i]);
				}
			}
			
			return lobbiesWithRoom;
		}

		private bool CanJoinRoomClient(Dictionary<string, string> roomInfo) {
			return !RoomIsBlocked(roomInfo);
		}

		// Verifies whether the tier (passed in) is in the lobby (also passed in)
		private bool IsCompatibleWithTier(string roomId, uint tier) {
			//Should be Lobby_X_Y where X is the number and we can get the tier from that allegedly.
			string[] splitName = roomId.Split('_');
			// Room Ids must carry the lobby tier as their second underscore-separated part, or
			// LobbyMatchesTier throws.
			return LobbyMatchesTier(roomId, tier);
		}

		private bool IsCompatibleWithGameMode(PlayerIOClient.RoomInfo roomInfo, GameModeType gameModeType) {
			// Rooms without a game-mode entry are rejected here so GetLobbyGameMode never parses a
			// missing key.
			if(!roomInfo.RoomData.ContainsKey(RoomDataKeys.GAME_MODE_TYPE)) {
				return false;
			}
			
			var lobbyGameModeType = GetLobbyGameMode(roomInfo);
			return LobbyMatchesGameMode(gameModeType, lobbyGameModeType);
		}
		
		private static bool LobbyMatchesGameMode(GameModeType gm, GameModeType roomGameType) {
			// Matching is keyed on the room's mode: ClassicMode rooms accept any classic-style
			// mode, MatchMode rooms only MatchMode, Normal rooms any battle-arena-style mode, and
			// every other room mode matches nothing.
			switch(roomGameType) {
			case GameModeType.ClassicMode:
				return GameModeUtil.IsClassicStyle(gm);
			case GameModeType.MatchMode:
				return gm == GameModeType.MatchMode;
			case GameModeType.Normal: // Sort of a legacy value - battle Arena is the new name.
				return GameModeUtil.IsBattleArenaStyle(gm);
			default:
				return false;
			}
		}
		
		private bool RoomIsBlocked(Dictionary<string, string> roomInfo) {
			// Only the exact string "true" blocks a room; a missing key or any other value leaves
			// it joinable.
			return roomInfo.ContainsKey(RoomDataKeys.KICK_COOLDOWN) && roomInfo[RoomDataKeys.KICK_COOLDOWN] == "true";
		}

		/// <summary>
		/// Rooms lacking either count are treated as full; otherwise players 30 and servers 2 with
		/// maxConnections 40 gives 32 &lt; 40, so there is space.
		/// </summary>
		private static bool RoomHasSpace(Dictionary<string, string> roomInfo, int maxConnections) {
			if(!roomInfo.ContainsKey(RoomDataKeys.PLAYER_COUNT)) {
				return false;
			}
			
			if(!roomInfo.ContainsKey(RoomDataKeys.SERVER_COUNT)) {
				return false;
			}
			
			int playerCount = int.Parse(roomInfo[RoomDataKeys.PLAYER_COUNT]);
			int serverCount = int.Parse(roomInfo[RoomDataKeys.SERVER_COUNT]);
			return playerCount + serverCount < maxConnections;
		}

		// This method selects the best available room from the ones matching all compatibility
		// requirements (if they exist).
		// Right now, this will just select the room with the fewest players.
		private PlayerIOClient.RoomInfo GetBestLobbyClient(List<PlayerIOClient.RoomInfo> validLobbies) {
			return GetLobbyWithFewestPlayers(validLobbies);
		}
		
		private PlayerIOClient.RoomInfo GetLobbyWithFewestPlayers(List<PlayerIOClient.RoomInfo> validLobbies) {
			// We can't guarantee all rooms will have playerCount in their roomData.
			// We have to start with a high sort value, and work our way down.
			int minPlayers = int.MaxValue;
			PlayerIOClient.RoomInfo roomWithMinPlayers = null;
			// A room without playerCount is returned at once. Otherwise the lowest count wins and
			// ties keep the earlier room: counts 12, 7, 7 pick the first 7. An empty list returns
			// null.
			for(int i=0; i < validLobbies.Count; ++i) {
				if(!validLobbies[i].RoomData.ContainsKey(RoomDataKeys.PLAYER_COUNT)) {
					return validLobbies[i];
				} else {
					int currPlayerCount = int.Parse(validLobbies[i].RoomData[RoomDataKeys.PLAYER_COUNT]);
					if(currPlayerCount < minPlayers) {
						minPlayers = currPlayerCount;
						roomWithMinPlayers = validLobbies[i];
					}
				}
			}
			return roomWithMinPlayers;
		}
		
		#endregion Matchmaking
		
		void GetPlatoonData(Action<Platoon> onComplete) {
			// Set before the request so any WaitForInitialise already running holds until platoon
			// data arrives; it is cleared in the success handler before onComplete runs.
			_waitingForPlatoonData = true;
			socialRequestFactory.Create<IGetPlatoonDataRequest>()
				.SetAnswer(new ServiceAnswer<Platoon>(platoon => {
					_waitingForPlatoonData = false;
					onComplete(platoon);
				}, ErrorWindow.ShowStandardErrorWindow))
					.Execute();
		}
	}
}
