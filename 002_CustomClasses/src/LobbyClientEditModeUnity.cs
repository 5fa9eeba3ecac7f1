/*
 * Keeps the client's matchmaking lobby session: it connects through PlayerIOLobby, registers or
 * deregisters the player for a battle, and turns server messages into UI updates and the switch
 * into a match. Messages arrive on the connection's thread, and ProcessResponse pushes them to the
 * main thread before InternalProcessResponse dispatches on their type. _state, _registerRequested
 * and _unregisterRequested together decide whether a Registered or Deregistered reply leads to a
 * follow-up request, so the latest user choice wins. Two coroutines run while registered: one
 * polls room info for tier counts and one checks for a dead lobby. Failed connects and disconnects
 * retry after _connectionRetryDelay unless a game was already entered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CustomClasses;
using CustomClasses.ReplaySystem;
using CustomClasses.Seasonal;
using LobbyServiceLayer;
using LobbyServiceLayer.PlayerIO;
using Mothership;
using PlayerIOClient;
using SocialServiceLayer;
using Svelto.Command;
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using Svelto.Tasks;
using UnityEngine;
using Utility;
using Console = Utility.Console;

internal sealed class LobbyClientEditModeUnity : IWaitForFrameworkDestruction, IInitialize
{
	/// <summary>
	/// Keyed by upper-cased player name; it is static, so it is shared across instances and rebuilt
	/// on each GameServerData message.
	/// </summary>
	private static Dictionary<string, PlayerDataDependency> _expectedPlayersDict = new Dictionary<string, PlayerDataDependency>();

	/// <summary>
	/// Starts as "BA" from the constructor and is replaced by the addressed string read in
	/// UpdateGamemodeDisplayInfo.
	/// </summary>
	internal static string BaShortName;

	public event Action OnUserDisconnected = delegate
	{
	};

	[Inject(true)]
	private IGameObjectFactory gameObjectFactory { get; set; }

	[Inject(true)]
	private ChatController chatController { get; set; }

	[Inject(true)]
	public ILobbyRequestFactory lobbyServiceFactory { private get; set; }

	[Inject(true)]
	public RankedBattleTimerLobby rankedBattleTimerLobby { private get; set; }

	[Inject(true)]
	public ChallengeBattleAvailability challengeBattleAvailability { private get; set; }

	[Inject(true)]
	public MatchModeAvailability matchModeAvailability { private get; set; }

	[Inject(true)]
	public EnterPlanetDialogueController enterPlanetDialogueController { private get; set; }

	[Inject(true)]
	internal DesiredGameMode desiredGameMode { private get; set; }

	[Inject(true)]
	public ICommandFactory commandFactory { private get; set; }

	[Inject(true)]
	public BattleCountdownScreenController battleCountdownScreenController { private get; set; }

	[Inject(true)]
	public BattleTimerLobby battleTimerLobby { private get; set; }

	[Inject(true)]
	public GUIInputController guiInputController { private get; set; }

	[Inject(true)]
	public FriendManager friendManager { private get; set; }

	[Inject(true)]
	public LoadBalancing loadBalancing { private get; set; }

	[Inject(true)]
	internal BossBattle bossBattle { private get; set; }

	[Inject(true)]
	public IRobotTier robotTier { private get; set; }

	[Inject(true)]
	internal GaragePresenter garage { private get; set; }

	[Inject(true)]
	internal ISocialRequestFactory socialRequestFactory { private get; set; }

	[Inject(true)]
	public AutoRepairController autoRepair { private get; set; }

	/// <summary>
	/// Seconds ConnectAfterDelay waits before a retry after a failed connect or a disconnect.
	/// </summary>
	private float _connectionRetryDelay = 2f;

	/// <summary>
	/// Seconds of frame time between dead-lobby checks.
	/// </summary>
	private float _recheckTime = 60f;

	/// <summary>
	/// Seconds of frame time between room-info polls for tier counts.
	/// </summary>
	private float _tierCountUpdateInterval = 5f;

	/// <summary>
	/// Starts Deregistered and moves through Registering, Registered, Deregistering and
	/// EnteringGame as requests are sent and replies arrive.
	/// </summary>
	private LobbyState _state = LobbyState.Deregistered;

	/// <summary>
	/// Static; MinValue means no creation time is known, and the dead-lobby check skips its call
	/// while the value stays at MinValue.
	/// </summary>
	private static DateTime _roomCreationTime = DateTime.MinValue;

	private DateTime _timeLobbyEntered;

	public Action<int, int> ReceivedPlatoonMatchMakingMessage = delegate
	{
	};

	public Action<bool> PlayerInMatchMaking = delegate
	{
	};

	private LobbyConnection _connection;

	/// <summary>
	/// Set by UnregisterFromGame and cleared by RegisterInGame, which sets _registerRequested the
	/// opposite way, so only the last user choice holds when a reply arrives.
	/// </summary>
	private bool _unregisterRequested;

	private bool _registerRequested;

	private TaskRoutine _disconnectDeadLobbyTask;

	private TaskRoutine _tierCountUpdate;

	/// <summary>
	/// Once EnterGame sets this, pending reconnect timers finish without calling Connect.
	/// </summary>
	private bool _sentToGame;

	/// <summary>
	/// Set in OnFrameworkDestroyed; late messages and late connections check it and tear themselves
	/// down.
	/// </summary>
	private bool _frameworkDestroyed;

	/// <summary>
	/// Stops a second GameServerData message from starting another match join.
	/// </summary>
	private bool _joiningMatch;

	/// <summary>
	/// Prevents overlapping JoinLobby calls; both the success and the failure callback clear it.
	/// </summary>
	private bool _isConnecting;

	/// <summary>
	/// Invoked after each successful connection, once the handlers are registered.
	/// </summary>
	private event Action OnConnected;

	public LobbyClientEditModeUnity()
	{
		BaShortName = "BA";
	}

	private void ProcessResponse(object sender, Message message)
	{
		// The handler runs from the main-thread queue, so controllers and Unity objects are
		// touched only on the main thread; any exception is wrapped with the message type for the
		// log.
		MainThreadCaller.Instance.PushAction(delegate
		{
			try
			{
				InternalProcessResponse(sender, message);
			}
			catch (Exception inner)
			{
				throw new LobbyException($"Error occured while processing message {message.Type}. [_frameworkDestroyed: {_frameworkDestroyed}]", inner);
			}
		});
	}

	private void InternalProcessResponse(object sender, Message message)
	{
		// A message that reaches a destroyed client removes the handlers and drops the connection
		// before throwing, so no further events arrive.
		if (this == null || _frameworkDestroyed)
		{
			UnregisterHandlers();
			if (_connection != null)
			{
				_connection.Disconnect();
			}
			throw new LobbyEventLeakException("FATAL!! Event leaking to a destroyed " + GetType().Name);
		}
		switch (message.Type)
		{
		case "UpdateRankedBattle":
		{
			int nonRankedPeriod = message.GetInt(0u);
			int rankedPeriod = message.GetInt(1u);
			// Time already elapsed in the current period, so the timer resumes partway through the
			// period rather than from its start.
			float timeIntoPeriod2 = message.GetFloat(2u);
			rankedBattleTimerLobby.StartCounting(nonRankedPeriod, rankedPeriod, timeIntoPeriod2);
			Console.SystemLog($"received ranked battle update. nonRankedPeriod: {nonRankedPeriod}, rankedPeriod: {rankedPeriod}, total: {rankedPeriod + nonRankedPeriod}, timeIntoPeriod: {timeIntoPeriod2:F3}");
			break;
		}
		case "UpdateBossBattle":
		{
			// Index 0 is the minimum tier for boss play and is shared by the availability and
			// dialogue controllers.
			uint num = message.GetUInt(0u);
			int bossCooldownTime = message.GetInt(1u);
			int megabotCooldownTime = message.GetInt(2u);
			int megaBossCooldownTime = message.GetInt(3u);
			uint minTierForMatchMode = message.GetUInt(4u);
			challengeBattleAvailability.SetMinTier(num);
			matchModeAvailability.SetMatchModeTier(minTierForMatchMode);
			enterPlanetDialogueController.SetMinTierToPlayBoss(num);
			enterPlanetDialogueController.SetBossCooldownTimeSeconds(bossCooldownTime);
			enterPlanetDialogueController.SetMegabotCooldownTimeSeconds(megabotCooldownTime);
			enterPlanetDialogueController.SetMegaBossCooldownTimeSeconds(megaBossCooldownTime);
			enterPlanetDialogueController.SetMatchModeTier(minTierForMatchMode);
			break;
		}
		case "RoomCreationTime":
		{
			// Stored for DisconnectLobbyIfDead, which only acts once this value is set.
			DateTime dateTime = (_roomCreationTime = LoadBalancing.DeserialiseDateTimeString(message.GetString(0u)));
			break;
		}
		case "Registered":
			Console.SystemLog("Received Registered Message");
			_state = LobbyState.Registered;
			StartUpdatingTierCounts();
			// A register reply can arrive after the user has already asked to leave, and in that
			// case Unregister is sent straight away.
			if (_unregisterRequested)
			{
				Unregister();
			}
			else
			{
				Console.SystemLog("lobby - user registered");
			}
			PlayerInMatchMaking(true);
			// Stopping before starting keeps a single dead-lobby task, bound to the current
			// connection.
			StopDeadLobbyCheck();
			StartDeadLobbyCheck();
			break;
		case "PersonalLobbyData":
			// Personal data is ignored unless registered, so data arriving after a deregistration
			// is dropped.
			if (_state == LobbyState.Registered)
			{
				ReadPersonalInfo(message);
			}
			break;
		case "Deregistered":
			Console.SystemLog("Received Deregistered Message");
			_state = LobbyState.Deregistered;
			StopUpdatingTierCounts();
			StopDeadLobbyCheck();
			// Mirrors the Registered case: if the user asked to join again while leaving,
			// CheckLobby starts a fresh registration.
			if (_registerRequested)
			{
				CheckLobby();
			}
			else
			{
				Console.SystemLog("lobby - user deregistered");
			}
			PlayerInMatchMaking(false);
			break;
		case "Error":
			// The error text comes from index 0; the callback reopens the BattleCountdown screen,
			// and the state reset lets the next RegisterInGame send again.
			battleCountdownScreenController.CloseWindowWithError(StringCode.LOBBY_LOGON_GENERIC, message.GetString(0u), delegate
			{
				guiInputController.ChangeScreenState(GuiScreens.BattleCountdown, GuiInputType.Show);
			});
			_state = LobbyState.Deregistered;
			break;
		case "UpdatePlatoonState":
			ReceivedPlatoonMatchMakingMessage(message.GetInt(0u), message.GetInt(1u));
			break;
		case "GameServerData":
			Console.SystemLog("Received game start message");
			OnGameServerDataReceived(message);
			break;
		case "LobbyChat":
		{
			string str = message.GetString(0u);
			// A chat message may carry only the first field, and the body then stays empty.
			string msg = "";
			if (message.Count > 1)
			{
				msg = message.GetString(1u);
			}
			chatController.LogMessage(str, msg);
			break;
		}
		case "UpdateGamemodeDisplayInfo":
		{
			Console.SystemLog("Received UpdateGamemodeDisplayInfo message");
			// Fields are read in order with a running index: mode type, title, description, icon
			// and short-description ids.
			uint readIndex = 0u;
			GameModeType gameModeType = (GameModeType)message.GetInt(readIndex++);
			int title = message.GetInt(readIndex++);
			int desc = message.GetInt(readIndex++);
			int icon = message.GetInt(readIndex++);
			int shortDesc = message.GetInt(readIndex++);
			string shortString = AddressedStrings.Get(shortDesc);
			BaShortName = shortString;
			Console.SystemLog($"UpdateGamemodeDisplayInfo: {gameModeType}, title:{title}, desc:{desc}, icon:{icon}");
			enterPlanetDialogueController.OnUpdateGamemodeDisplayInfo(gameModeType, title, desc, icon);
			break;
		}
		}
	}

	private void OnGameServerDataReceived(Message message)
	{
		// Only the first GameServerData message is acted on, because _joiningMatch is set at the
		// end of this method.
		if (_joiningMatch)
		{
			Console.LogError("Received another GameServerData message while already joining a match. Skipping new request.");
			return;
		}
		LobbyClientUnity.OnGameStart();
		MachineMotionDependency.OnGameStart();
		_state = LobbyState.EnteringGame;
		// Layout: name at 0, address at 1, port at 2, player count at 3, then one byte array per
		// player from index 4. With 3 players they sit at 4 to 6, and reading resumes at 7.
		uint readIndex = 0u;
		string serverName = message.GetString(readIndex++);
		string serverAddress = message.GetString(readIndex++);
		int port = message.GetInt(readIndex++);
		int num = message.GetInt(readIndex++);
		PutExpectedPlayersInList(message, num);
		readIndex += (uint)num;
		// At compatibility version 6300 or later, the message carries a switcher flag followed,
		// when the flag is set, by one robot id for each of the local player's robots.
		if (ReplayStatic.CompatibilityGameVersion >= 6300)
		{
			int[] robotIds = new int[LobbyClientUnity.me.robotCount];
			bool readInfo = message.GetBoolean(readIndex++);
			if (readInfo)
			{
				Console.SystemLog("Robot switcher found to be active");
				for (int i = 0; i < robotIds.Length; i++)
				{
					robotIds[i] = message.GetInt(readIndex++);
				}
				MachineSwitcherInfo.SubmitData(enabled: true, robotIds);
			}
			else
			{
				Console.SystemLog("Robot switcher not active");
				MachineSwitcherInfo.SubmitData(enabled: false, null);
			}
			Console.SystemLog("Robot switcher data reading done");
		}
		else
		{
			Console.SystemLog($"Skip Robot switcher data, not supported in replay game ver {ReplayStatic.CompatibilityGameVersion}");
			MachineSwitcherInfo.SubmitData(enabled: false, null);
		}
		// Bit field: bit 0 is ranked, bit 1 night, bit 2 radar, bit 3 spotting and bit 4 April
		// Fools. For example, 5 (binary 101) gives ranked and radar only.
		uint num2 = message.GetUInt(readIndex++);
		bool ranked = (num2 & 0x1) != 0;
		bool battleIsNight = ((num2 >> 1) & 0x1) != 0;
		bool radarSystemEnabled = ((num2 >> 2) & 0x1) != 0;
		bool spottingEnabled = ((num2 >> 3) & 0x1) != 0;
		bool isAprilFools = ((num2 >> 4) & 0x1) != 0;
		// Halloween comes from local seasonal content, not from the message.
		bool battleIsHalloween = SeasonalContent.IsHalloween(SeasonalContent.HolidayType);
		GameModeType gameModeType = (GameModeType)message.GetUInt(readIndex++);
		// The lobby tier, submitted to the service and passed on to EnterGame.
		uint @uint = message.GetUInt(readIndex++);
		byte[] byteArray = message.GetByteArray(readIndex++);
		byte[] byteArray2 = message.GetByteArray(readIndex++);
		SetTeamBaseModel(byteArray);
		SetFusionTowerModel(byteArray2);
		SetGameTier(@uint);
		EnterGame(serverAddress, port, serverName, battleIsNight, battleIsHalloween, radarSystemEnabled, spottingEnabled, ranked, isAprilFools, gameModeType, @uint);
		_joiningMatch = true;
	}

	private void StopDeadLobbyCheck()
	{
		// Clearing the creation time means a newly started check waits for a fresh
		// RoomCreationTime message before it acts.
		_roomCreationTime = DateTime.MinValue;
		if (_disconnectDeadLobbyTask != null)
		{
			_disconnectDeadLobbyTask.Stop();
			_disconnectDeadLobbyTask = null;
		}
	}

	private void StartUpdatingTierCounts()
	{
		// Stopping the old task first keeps a single poller when Registered arrives twice.
		if (_tierCountUpdate != null)
		{
			_tierCountUpdate.Stop();
		}
		_tierCountUpdate = TaskRunner.Instance.CreateTask(RegularlyUpdateTierCount());
		_tierCountUpdate.Start();
	}

	private void StopUpdatingTierCounts()
	{
		if (_tierCountUpdate != null)
		{
			_tierCountUpdate.Stop();
			_tierCountUpdate = null;
		}
	}

	private void StartDeadLobbyCheck()
	{
		// The coroutine receives the connection current at start, so a later reconnection needs a
		// new task.
		_disconnectDeadLobbyTask = TaskRunner.Instance.CreateTask(DisconnectLobbyIfDead(_connection));
		_disconnectDeadLobbyTask.Start();
	}

	private void PutExpectedPlayersInList(Message message, int playerCount)
	{
		Console.SystemLog("Parsing expected players");
		// Both the shared player list and the lookup dictionary are reset, so players from an
		// earlier match don't linger.
		LobbyClientUnity.ClearPlayers();
		_expectedPlayersDict.Clear();
		for (int i = 0; i < playerCount; i++)
		{
			byte[] byteArray = message.GetByteArray((uint)(i + 4));
			PlayerDataDependency playerDataDependency = new PlayerDataDependency(byteArray);
			LobbyClientUnity.AddPlayer(playerDataDependency);
			// Upper-casing makes lookups ignore case, and a repeated name overwrites the earlier
			// entry.
			_expectedPlayersDict[playerDataDependency.playerName.ToUpper()] = playerDataDependency;
		}
		ISubmitExpectedPlayersListRequest submitExpectedPlayersListRequest = lobbyServiceFactory.Create<ISubmitExpectedPlayersListRequest, Dictionary<string, PlayerDataDependency>>(_expectedPlayersDict);
		submitExpectedPlayersListRequest.Execute();
	}

	internal void SetTeamBaseModel(byte[] teamBaseModel)
	{
		ISubmitTeamBaseModelRequest submitTeamBaseModelRequest = lobbyServiceFactory.Create<ISubmitTeamBaseModelRequest, byte[]>(teamBaseModel);
		submitTeamBaseModelRequest.SetAnswer(new ServiceAnswer(OnSetTeamBaseModelFailed));
		submitTeamBaseModelRequest.Execute();
	}

	internal void SetFusionTowerModel(byte[] fusionTowerModel)
	{
		ISubmitFusionTowerModelRequest submitFusionTowerModelRequest = lobbyServiceFactory.Create<ISubmitFusionTowerModelRequest, byte[]>(fusionTowerModel);
		submitFusionTowerModelRequest.SetAnswer(new ServiceAnswer(OnSetFusionTowerModelFailed));
		submitFusionTowerModelRequest.Execute();
	}

	private void SetGameTier(uint tier)
	{
		ISubmitGameTierRequest submitGameTierRequest = lobbyServiceFactory.Create<ISubmitGameTierRequest, uint>(tier);
		submitGameTierRequest.SetAnswer(new ServiceAnswer(OnSetGameTierFailed));
		submitGameTierRequest.Execute();
	}

	private void OnClearTeamBaseModelFailed(ServiceBehaviour behaviour)
	{
		ErrorWindow.ShowStandardErrorWindow(behaviour);
	}

	private void OnSetTeamBaseModelFailed(ServiceBehaviour behaviour)
	{
		ErrorWindow.ShowStandardErrorWindow(behaviour);
	}

	private void OnSetFusionTowerModelFailed(ServiceBehaviour behaviour)
	{
		ErrorWindow.ShowStandardErrorWindow(behaviour);
	}

	private void OnSetGameTierFailed(ServiceBehaviour behaviour)
	{
		ErrorWindow.ShowStandardErrorWindow(behaviour);
	}

	private IEnumerator RegularlyUpdateTierCount()
	{
		while (true)
		{
			UpdateTierCount();
			// Subtracts each frame's deltaTime, so the wait is about 5 seconds at any frame rate.
			for (float recheckTime = _tierCountUpdateInterval - Time.deltaTime; recheckTime > 0f; recheckTime -= Time.deltaTime)
			{
				yield return null;
			}
		}
	}

	private void UpdateTierCount()
	{
		PlayerIOLobby.Instance.GetRoomInfo(delegate(RoomInfo[] roomInfo)
		{
			ReadCountsFromRoomInfo(roomInfo);
		});
	}

	private void ReadCountsFromRoomInfo(RoomInfo[] roomInfo)
	{
		// Declared outside the loop, so a room with a lobbyTier but no tierCount sizes its arrays
		// with the previous room's count (0 for the first room).
		int num = 0;
		int num2 = roomInfo.Length;
		BattleCountdownScreen.LobbyRoomData[] array = new BattleCountdownScreen.LobbyRoomData[num2];
		for (int i = 0; i < roomInfo.Length; i++)
		{
			Dictionary<string, string> roomData = roomInfo[i].RoomData;
			// Tier counts of rooms whose gameModeType is "Normal" go into robotsBA; those of all
			// other rooms go into robots.
			bool flag = roomData.ContainsKey("gameModeType") && roomData["gameModeType"] == "Normal";
			if (!roomData.ContainsKey("lobbyTier"))
			{
				// A room without a lobbyTier gets one-element zero arrays, so each entry passed to
				// Populate has arrays to read.
				array[i].robots = new int[1];
				array[i].robotsBA = new int[1];
				continue;
			}
			// uint.Parse and int.Parse throw FormatException on non-numeric values, and the
			// exception leaves the room-info callback.
			array[i].lobbyTier = uint.Parse(roomData["lobbyTier"]);
			if (roomData.ContainsKey("tierCount"))
			{
				num = int.Parse(roomData["tierCount"]);
			}
			array[i].robots = new int[num];
			array[i].robotsBA = new int[num];
			for (int j = 0; j < num; j++)
			{
				if (flag)
				{
					if (roomData.ContainsKey("tierCounts" + j))
					{
						array[i].robotsBA[j] += int.Parse(roomData["tierCounts" + j]);
					}
				}
				else if (roomData.ContainsKey("tierCounts" + j))
				{
					array[i].robots[j] += int.Parse(roomData["tierCounts" + j]);
				}
			}
			if (roomData.ContainsKey("bossCount"))
			{
				array[i].challengers += int.Parse(roomData["bossCount"]);
			}
			if (roomData.ContainsKey("megabotCount"))
			{
				array[i].megabots += int.Parse(roomData["megabotCount"]);
			}
			if (roomData.ContainsKey("serverCount"))
			{
				array[i].servers += int.Parse(roomData["serverCount"]);
			}
			if (roomData.ContainsKey("gamesPlayedToday"))
			{
				array[i].battles += int.Parse(roomData["gamesPlayedToday"]);
			}
		}
		// The array keeps the order of roomInfo.
		battleCountdownScreenController.Populate(array);
	}

	private void ReadPersonalInfo(Message message)
	{
		// Fields 0 to 2 are ints and field 3 an unsigned int, passed on unchanged; field 4 is cast
		// to LobbyPlayerType.
		int num = message.GetInt(0u);
		int num2 = message.GetInt(1u);
		int num3 = message.GetInt(2u);
		uint num4 = message.GetUInt(3u);
		LobbyPlayerType lobbyPlayerType = (LobbyPlayerType)message.GetInt(4u);
		battleCountdownScreenController.SetPersonalInfo(num, num2, num3, num4, lobbyPlayerType);
	}

	public void OnDependenciesInjected()
	{
		// Hands the countdown controller a reference to this client once injection is complete.
		battleCountdownScreenController.lobbyClient = this;
	}

	public void OnFrameworkDestroyed()
	{
		// The flag is set first so that any message already queued for the main thread is
		// rejected; then timers stop, handlers come off and the lobby disconnects.
		_frameworkDestroyed = true;
		StopDeadLobbyCheck();
		StopUpdatingTierCounts();
		UnregisterHandlers();
		DisconnectFromLobby();
	}

	public void DisconnectFromLobby()
	{
		Console.SystemLog("Disconnecting from lobby");
		PlayerIOLobby.Instance.Disconnect();
	}

	internal void Connect()
	{
		if (_isConnecting)
		{
			Console.LogError("Requested to connect to lobby while already connecting!");
			return;
		}
		_isConnecting = true;
		Console.SystemLog("Connecting to lobby");
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// The anti-cheat GUID is sent Base64-encoded as a join parameter.
		dictionary["eactoken"] = Convert.ToBase64String(EasyAntiCheatClient.GetGUID());
		Console.Log("Adding Token");
		// On success the callback finishes setup; on failure a delayed retry is scheduled.
		PlayerIOLobby.Instance.JoinLobby(dictionary, loadBalancing, delegate(LobbyConnection connection)
		{
			_isConnecting = false;
			OnConnectedCallback(connection);
		}, delegate
		{
			_isConnecting = false;
			TryToReconnect();
		});
	}

	private void OnConnectedCallback(LobbyConnection connection)
	{
		// A connection that completes after teardown is closed at once, with no handlers attached.
		if (_frameworkDestroyed)
		{
			Console.LogError(GetType().Name + " Connection was established after framework was destroyed. This is not good and shouldn't happen! Disonnecting...");
			connection.Disconnect();
			return;
		}
		Console.Log("Connection to Lobby successful");
		_connection = connection;
		RegisterHandlers();
		// Sent after the handlers are attached, so the replies are processed.
		connection.Send("GetLobbyValues");
		if (this.OnConnected != null)
		{
			Console.Log("Calling OnConnected");
			this.OnConnected();
		}
		// A registration requested while disconnected is resumed here.
		if (_registerRequested)
		{
			CheckLobby();
		}
	}

	private void OnDisconnectedFromLobby(object sender, string message)
	{
		// Handlers come off the dead connection before it is dropped; then listeners learn of the
		// disconnect and a retry is scheduled.
		UnregisterHandlers();
		Console.LogError("Disconnected from Lobby: " + message);
		_connection = null;
		StopDeadLobbyCheck();
		this.OnUserDisconnected();
		TryToReconnect();
	}

	private void RegisterHandlers()
	{
		_connection.AddOnDisconnect(OnDisconnectedFromLobby);
		_connection.AddOnMessage(ProcessResponse);
	}

	private void UnregisterHandlers()
	{
		if (_connection != null)
		{
			_connection.RemoveOnMessage(ProcessResponse);
			_connection.RemoveOnDisconnect(OnDisconnectedFromLobby);
		}
	}

	private IEnumerator ConnectAfterDelay(float delay, float startingTime)
	{
		// Checks Time.time each frame. Started at 10.0 with a delay of 2, it connects on the first
		// frame at 12.0 or later.
		while (Time.time - startingTime < delay)
		{
			yield return null;
		}
		if (!_sentToGame)
		{
			Connect();
		}
	}

	private void TryToReconnect()
	{
		// Scheduled through the main-thread queue, so Time.time is read on the main thread even
		// when this is called from a network callback.
		MainThreadCaller.Instance.PushAction(delegate
		{
			TaskRunner.Instance.Run(ConnectAfterDelay(_connectionRetryDelay, Time.time));
		});
	}

	public void RegisterInGame()
	{
		Console.Log("desired mode: " + desiredGameMode.desiredMode);
		// Clearing _unregisterRequested lets a pending Deregistered reply start a new
		// registration.
		_registerRequested = true;
		_unregisterRequested = false;
		// While registering or registered, nothing new is sent, because the Registered handler
		// reads the flags.
		if (!IsRegisteredOrRegistering())
		{
			CheckLobby();
		}
	}

	private void SendRegisterMessage()
	{
		// Without a connection only a warning is logged; OnConnectedCallback calls CheckLobby
		// later while _registerRequested is set.
		if (IsConnected() && _connection != null)
		{
			if (autoRepair.repairing)
			{
				autoRepair.SpeedUpRepair(false);
			}
			Console.Log("Sending Register Message");
			Message registerMessage = Message.Create("RegisterInGame");
			registerMessage.Add((uint)desiredGameMode.desiredMode);
			// Platoon data arrives asynchronously. The leader name and platoon size are appended
			// only for platoon members, so the message has one field for a solo player and three
			// otherwise.
			GetPlatoonData(delegate(Platoon platoon)
			{
				if (platoon.isInPlatoon)
				{
					registerMessage.Add(SimpleName(platoon.leader));
					registerMessage.Add(platoon.size);
				}
				_connection.Send(registerMessage);
			});
		}
		else
		{
			Console.LogWarning("Waiting until connected to register");
		}
	}

	private void GetPlatoonData(Action<Platoon> onComplete)
	{
		socialRequestFactory.Create<IGetPlatoonDataRequest>().SetAnswer(new ServiceAnswer<Platoon>(onComplete, OnServiceFail)).Execute();
	}

	private void OnServiceFail(ServiceBehaviour behavior)
	{
		ErrorWindow.ShowStandardErrorWindow(behavior);
	}

	public void UnregisterFromGame()
	{
		// Leaving resets the desired mode to Normal before the next registration.
		desiredGameMode.desiredMode = GameModeType.Normal;
		_registerRequested = false;
		_unregisterRequested = true;
		// While leaving or already left, no second message is sent, and the Registered handler
		// deals with a late reply.
		if (!IsUnregisteredOrUnregistering())
		{
			Unregister();
		}
	}

	private void Unregister()
	{
		// Without a connection, the state is set to Deregistered directly and no reply is awaited.
		if (IsConnected() && _connection != null)
		{
			_state = LobbyState.Deregistering;
			Console.Log("Sending Unregister Message");
			_connection.Send("DeregisterFromGame");
		}
		else
		{
			_state = LobbyState.Deregistered;
		}
	}

	private void CheckLobby()
	{
		// The state becomes Registering before the async platoon lookup, so repeated
		// RegisterInGame calls made meanwhile send nothing.
		_state = LobbyState.Registering;
		GetPlatoonData(delegate(Platoon platoon)
		{
			// Platoon members register with the current lobby and skip the rejoin check.
			if (platoon.isInPlatoon)
			{
				RegisterToCurrentLobby();
			}
			else if (loadBalancing.RequiresRejoin(PlayerIOLobby.Instance.lobbyId, PlayerIOLobby.Instance.lobbyGameType))
			{
				if (IsConnected())
				{
					Console.Log("Disconnecting to join correct lobby");
					// The disconnect triggers OnDisconnectedFromLobby, whose reconnect goes
					// through load balancing and then reaches CheckLobby again through
					// _registerRequested.
					DisconnectFromLobby();
				}
				else if (_isConnecting)
				{
					Console.LogWarning("Already connecting to lobby.");
				}
				else
				{
					Console.SystemLog("Found to not be connected to lobby - trying to connect.");
					Connect();
				}
			}
			else
			{
				RegisterToCurrentLobby();
			}
		});
	}

	private void RegisterToCurrentLobby()
	{
		Console.Log("RegisterInGame");
		// Checked again because the user may have left during the platoon lookup.
		if (_unregisterRequested)
		{
			Console.Log("register was aborted was requested, not registering");
			return;
		}
		if (!IsRegistered())
		{
			Console.Log("not yet registered");
			SendRegisterMessage();
		}
		else
		{
			Console.Log("is registered");
		}
	}

	public bool IsRegisteredOrRegistering()
	{
		return _state == LobbyState.Registered || _state == LobbyState.Registering;
	}

	public bool IsUnregisteredOrUnregistering()
	{
		return _state == LobbyState.Deregistered || _state == LobbyState.Deregistering;
	}

	public bool IsRegistered()
	{
		return _state == LobbyState.Registered;
	}

	public bool IsConnected()
	{
		return PlayerIOLobby.Instance.isConnected;
	}

	internal void EnterGame(string ipAddress, int port, string levelToEnter, bool battleIsNight, bool battleIsHalloween, bool enableRadarSystem, bool enableSpottingSystem, bool battleIsRanked, bool isAprilFools, GameModeType gameModeType, uint lobbyTier)
	{
		if (ModerationData.IsMod)
		{
			Console.SystemLog($"\n isRanked: {battleIsRanked}\n isNight: {battleIsNight}\n radarSystemEnabled: {enableRadarSystem} \n spottingEnabled: {enableSpottingSystem}");
		}
		// From here on, pending reconnect coroutines do not connect.
		_sentToGame = true;
		LobbyClientUnity.ipAddress = ipAddress;
		LobbyClientUnity.port = port;
		LobbyClientUnity.levelToEnter = levelToEnter;
		// Halloween battles always count as night battles.
		LobbyClientUnity.nightBattle = battleIsNight || battleIsHalloween;
		LobbyClientUnity.isHalloweenBattle = battleIsHalloween;
		LobbyClientUnity.spottingEnabled = enableSpottingSystem;
		LobbyClientUnity.radarSystemEnabled = enableRadarSystem;
		LobbyClientUnity.isAprilFools = isAprilFools;
		// UI errors here are logged and swallowed, so the world switch still runs.
		try
		{
			guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Hide);
			guiInputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed);
		}
		catch
		{
			Console.Log("Exception caught in LobbyClientEditModeUnity::EnterGame()");
		}
		// The server name from the message is used as the level to load.
		SwitchWorldDependency dependency = new SwitchWorldDependency(levelToEnter, battleIsRanked, gameModeType, lobbyTier);
		SwitchToMultiplayerPlanetCommand switchToMultiplayerPlanetCommand = commandFactory.Build<SwitchToMultiplayerPlanetCommand>(dependency);
		switchToMultiplayerPlanetCommand.Execute();
	}

	private IEnumerator DisconnectLobbyIfDead(LobbyConnection lobbyConnection)
	{
		while (true)
		{
			float recheckTime = _recheckTime;
			// Waits _recheckTime seconds of frame time before each check.
			while ((recheckTime -= Time.deltaTime) > 0f)
			{
				yield return null;
			}
			if (_roomCreationTime != DateTime.MinValue)
			{
				// Passes the connection captured at start together with the client of the current
				// _connection.
				loadBalancing.DisconnectLobbyIfDead(_connection.client, lobbyConnection, _roomCreationTime, PlayerIOLobby.Instance.lobbyId, "TierScalingLobby2");
			}
		}
	}

	private static string SimpleName(string name)
	{
		// Adds the "simple" prefix only once: "Leader" becomes "simpleLeader", and "simpleLeader"
		// stays unchanged.
		if (!name.StartsWith("simple"))
		{
			return "simple" + name;
		}
		return name;
	}

	/// <summary>
	/// Normal is 0, Boss 1, Megabot 2 and MegaBoss 3; Mega aliases Megabot (2), and Hyper is 4.
	/// </summary>
	internal enum LobbyPlayerType
	{
		Normal,
		Boss,
		Megabot,
		MegaBoss,
		Mega = Megabot,
		Hyper = 4
	}
}
