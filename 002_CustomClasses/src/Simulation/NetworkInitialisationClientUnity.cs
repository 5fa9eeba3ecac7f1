/*
 * Sets up the client side of a networked match. It picks a real or mock connection, creates a
 * connection status handler and a data sender, and binds both server events and local events to
 * commands. The constructor does all the wiring in a fixed order: first the framework pieces
 * (dispatcher, event manager, command factory and connection), then game classes and Unity
 * components, then the local and remote event bindings, which depend on the earlier pieces. Start
 * must be called afterwards to open the connection. Which events get commands depends on replay
 * status, the network manager's concrete type, the game mode read from WorldSwitching and the
 * replay compatibility version, all read during construction.
 */
using Svelto.IoC;
using CustomClasses;
using Framework;
using Framework.Communication;
using Framework.Communication.Dispatcher;
using Svelto.Command;
using UnityEngine;
using Simulation.Network;
using CustomClasses.Simulation;
using CustomClasses.Simulation.RobotSwitching;
using CustomClasses.ReplaySystem;
using CustomClasses.PowerUps;

namespace Simulation
{
	/// <summary>
	/// One instance owns the connection, dispatcher and event manager it creates and keeps them in
	/// fields, so Start and the registered commands share the same objects.
	/// </summary>
	sealed class NetworkInitialisationClientUnity : INetworkInitialisation
	{
		/// <summary>
		/// The fields are assigned before the two initialisation calls because both calls read
		/// them; the network manager's concrete type later decides which status handler is created.
		/// </summary>
		public NetworkInitialisationClientUnity (IEntitySystemContext root, IContainer container, 
			IMonoBehaviourFactory mbFactory, INetworkManager networkManager)
		{
			_root = root;
			_monoBehaviourFactory = mbFactory;
			_container = container;
			_networkManager = networkManager;

			// The framework must come first. InitialiseGame registers commands on _eventDispatcher
			// and _networkEventManager, builds them through _commandFactory and hands out
			// _networkConnection, and all of these are null until InitialiseFramework runs.
			InitialiseFramework();
			InitialiseGame();
		}

		/// <summary>
		/// Opens the connection built in the constructor; calling it before construction has
		/// finished would find _networkConnection unset.
		/// </summary>
		public void Start()
		{
			// Unity keeps running the player while the window is unfocused, so updates and ticks
			// continue in the background.
			Application.runInBackground = true;
			// Replay status is read again here, so it is expected to match the value the
			// constructor used to choose between the mock and the real connection.
			if(ReplayManager.Status == ReplayStatus.Playback)
			{
				// Playback connects without lobby details: an empty host and port 0 go to the
				// connection chosen for replay.
				_networkConnection.Connect(string.Empty, 0);
			}
			else
			{
				// Live games connect to the host and port taken from LobbyClientUnity's static
				// members.
				string ipAddress = LobbyClientUnity.ipAddress;
				_networkConnection.Connect(ipAddress, LobbyClientUnity.port);
			}
		}

		/// <summary>
		/// Takes components that live on the shared NetworkGameObject singleton, fills their
		/// dependencies from the container or factory, and gives the disconnection component the
		/// connection object created earlier.
		/// </summary>
		void AddUnityNetworkGameComponents()
		{
			// These components are fetched from the singleton rather than created here; Inject
			// only supplies their dependencies.
			_container.Inject(NetworkGameObject.Instance.GetNetworkComponent<NetworkMachineSyncUnityClient>());
			_container.Inject(NetworkGameObject.Instance.GetNetworkComponent<ServerTimeClientTicker>());
			// The lambda returns the ticker that already exists, so the factory receives that
			// instance rather than a new MonoBehaviour.
			_monoBehaviourFactory.Build<ServerTimeClientTicker>(() => { return NetworkGameObject.Instance.GetNetworkComponent<ServerTimeClientTicker>(); });
			// This must run after InitialiseFramework, because _networkConnection is null before
			// then.
			NetworkGameObject.Instance.GetNetworkComponent<NetworkDisconnectionOnDestroyClient>().networkConnection = _networkConnection;
		}

		/// <summary>
		/// Creates the shared dispatcher first, then resolves the event manager and command factory
		/// from the container, then builds the connection pieces that take the dispatcher.
		/// </summary>
		void InitialiseFramework()
		{
			_eventDispatcher = new EventDispatcher();
			_networkEventManager = _container.Build<INetworkEventManagerClient>();
			_commandFactory = _container.Build<ICommandFactory>();
			AddUnityNetworkFrameworkComponents();
		}
		/// <summary>
		/// Playback gets a mock connection with a null second argument, and live play gets the
		/// Unity connection with the network manager. Both receive the dispatcher that
		/// RegisterLocalEvents later fills with handlers.
		/// </summary>
		void AddUnityNetworkFrameworkComponents()
		{
			bool isPlayback = (ReplayManager.Status == ReplayStatus.Playback);

			if(isPlayback)
				_networkConnection = new NetworkConnectionClientMock(_eventDispatcher, null);
			else
			{
				_networkConnection = new NetworkConnectionClientUnity(_eventDispatcher, _networkManager);
			}
			
			// The status handler depends on the manager's concrete type: a Unity manager gets the
			// generic handler plus a listener object in the scene, and Riptide gets its own
			// handler. Any other manager type leaves _connectionStatusHandler null.
			if(_networkManager is NetworkManagerUnity)
			{
				_connectionStatusHandler = new NetworkConnectionStatusHandlerClient(_eventDispatcher);

				// A GameObject created this way is placed in the active scene; the listener
				// component is then given the status handler, which links the scene object to it.
				GameObject connectionListener = new GameObject("ServerListenerUnity");
				NetworkConnectionEventHandlerUnityClient connectionHandler = connectionListener.AddComponent<NetworkConnectionEventHandlerUnityClient>();
				connectionHandler.connectionStatusHandler = _connectionStatusHandler;
			}
			else if(_networkManager is CustomClasses.Networking.NetworkManagerRiptide)
			{
				_connectionStatusHandler = new NetworkConnectionStatusHandlerRiptideClient(_eventDispatcher, 
					_networkManager as CustomClasses.Networking.NetworkManagerRiptide);
			}

			// In playback no data sender is created, so _datasender stays null.
			// RegisterLocalEvents passes it to a command only in its non-playback branch.
			if(!isPlayback)
			{
				GameObject dataSender = new GameObject("DataSenderUnity");
				// Inject returns the injected component, which is kept so it can be passed into
				// InstantiatePlayerInputClientCommand.
				_datasender = _container.Inject(dataSender.AddComponent<DataSenderClientUnity>());
			}
		}
		/// <summary>
		/// Game classes and the Unity network components are set up before any event is bound, and
		/// all four steps use the fields that InitialiseFramework has already set.
		/// </summary>
		void InitialiseGame()
		{
			BuildGameClasses();
			AddUnityNetworkGameComponents();
			RegisterLocalEvents();
			RegisterRemoteEvents();
		}
		void BuildGameClasses()
		{
			// The input sender is added to the entity context as a component.
			_root.AddComponent(new InputSenderClient());
		}
		/// <summary>
		/// Binds each server event id to a command built by the factory, with the type argument
		/// naming the dependency type for that event. The game mode is read from WorldSwitching at
		/// each check, so every branch uses the mode in effect during construction.
		/// </summary>
		void RegisterRemoteEvents()
		{
			// In battle-arena modes this same event id also gets RequestTeamBaseClientCommand,
			// registered just below, so arena modes bind two commands to it.
			_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.RequestSpawnPointReplace, _commandFactory.Build<RequestSpawnPointCommand>());

			if (GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
			{
				//Base capture
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.RequestSpawnPointReplace, _commandFactory.Build<RequestTeamBaseClientCommand>());

				
				// The events in this block are arena-only: team bases, fusion towers, survival
				// respawn permission, game time sync and game stats sync.
				_networkEventManager.RegisterEvent<GetTeamBaseDependency>(NetworkEvents.NetworkEvent.SpawnTeamBase, _commandFactory.Build<SpawnTeamBaseClientCommand>());
				_networkEventManager.RegisterEvent<GetFusionTowerDependency>(NetworkEvents.NetworkEvent.SpawnFusionTower, _commandFactory.Build<SpawnFusionTowerClientCommand>());
				_networkEventManager.RegisterEvent<DestroyCubeDependency>(NetworkEvents.NetworkEvent.DestroyCubeBase, _commandFactory.Build<DestroyBaseCubeClientCommand>());
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.LowBaseDefence, _commandFactory.Build<TriggerLowHealthTeamBaseClientCommand>());
				_networkEventManager.RegisterEvent<DestroyCubeDependency>(NetworkEvents.NetworkEvent.DestroyCubeTower, _commandFactory.Build<DestroyTowerCubeClientCommand>());
				_networkEventManager.RegisterEvent<FusionTowerRespawnDependency>(NetworkEvents.NetworkEvent.RespawnFusionTower, _commandFactory.Build<RespawnFusionTowerClientCommand>());

				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.ShowSuvivalYourBase, _commandFactory.Build<AllowRespawnClientCommand>());
				_networkEventManager.RegisterEvent<NetworkEvents.SyncNetTimeDependency>(NetworkEvents.NetworkEvent.SyncGameTime, _commandFactory.Build<SyncGameTimeCommand>());
				_networkEventManager.RegisterEvent<GameStatsDependency>(NetworkEvents.NetworkEvent.SyncGameStats, _commandFactory.Build<UpdateGameStatsCommand>());
				
			}
			
			// InitialSpawnPlayerMachineCommand is the only remote-event command here that is built
			// with the shared dispatcher as an argument.
			_networkEventManager.RegisterEvent<SpawnPointDependency>(NetworkEvents.NetworkEvent.SpawnPlayerMachine, _commandFactory.Build<InitialSpawnPlayerMachineCommand>(_eventDispatcher));
			_networkEventManager.RegisterEvent<MachineDefinitionDependency>(NetworkEvents.NetworkEvent.RegisterMachine, _commandFactory.Build<RegisterMachineClientCommand>());
			_networkEventManager.RegisterEvent<ExistingMachineDefinitionDependency>(NetworkEvents.NetworkEvent.RegisterExistingMachine, _commandFactory.Build<RegisterExistingMachineClientCommand>());

			// Deathmatch-style and arena-style modes register the same three respawn and
			// clock-cycle events, and arena adds two fusion-shield events. A mode that is neither
			// gets none of these five.
			if (GameModeUtil.IsDeathmatchStyle(WorldSwitching.GetGameModeType()))
			{
				_networkEventManager.RegisterEvent<SpawnPointDependency>(NetworkEvents.NetworkEvent.RespawnPlayerAtPosition, _commandFactory.Build<RespawnAtPositionClientCommand>());
				_networkEventManager.RegisterEvent<RespawnTimeDependency>(NetworkEvents.NetworkEvent.ScheduleRespawnProcess, _commandFactory.Build<ScheduleRespawnProcessCommand>());
				_networkEventManager.RegisterEvent<AwardedClockCyclesPerPlayerListDependency>(NetworkEvents.NetworkEvent.AwardPlayerClockCycle, _commandFactory.Build<AwardClockCyclesToPlayersClientCommand>());
			}
			else if (GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
			{
				_networkEventManager.RegisterEvent<SpawnPointDependency>(NetworkEvents.NetworkEvent.RespawnPlayerAtPosition, _commandFactory.Build<RespawnAtPositionClientCommand>());
				_networkEventManager.RegisterEvent<RespawnTimeDependency>(NetworkEvents.NetworkEvent.ScheduleRespawnProcess, _commandFactory.Build<ScheduleRespawnProcessCommand>());
				_networkEventManager.RegisterEvent<AwardedClockCyclesPerPlayerListDependency>(NetworkEvents.NetworkEvent.AwardPlayerClockCycle, _commandFactory.Build<AwardClockCyclesToPlayersClientCommand>());

				_networkEventManager.RegisterEvent<FusionShieldStateDependency>(NetworkEvents.NetworkEvent.SetFusionShieldsState, _commandFactory.Build<SetFusionShieldsStateClientCommand>());
				_networkEventManager.RegisterEvent<HealedCubesDependency>(NetworkEvents.NetworkEvent.SetFusionShieldHealedCubes, _commandFactory.Build<SetFusionShieldHealedCubesClientCommand>());
			}

			// From here until the next mode check, events are registered for every mode.
			_networkEventManager.RegisterEvent<SwitchMachineDependency>(NetworkEvents.NetworkEvent.SwitchMachine, _commandFactory.Build<SwitchMachineClientCommand>());
			_networkEventManager.RegisterEvent<MachineSwitcherStatusDependency>(NetworkEvents.NetworkEvent.SetMachineSwitcherState, _commandFactory.Build<MachineSwitcherStatusCommand>());
			_networkEventManager.RegisterEvent<MachineUnderRepairsDependency>(NetworkEvents.NetworkEvent.SetMachineUnderRepair, _commandFactory.Build<MachineUnderRepairsClientCommand>());

			_networkEventManager.RegisterEvent<TeleportMachineDependency>(NetworkEvents.NetworkEvent.TeleportMachine, _commandFactory.Build<TeleportMachineClientCommand>());
			_networkEventManager.RegisterEvent<MachineDestroyedDependency>(NetworkEvents.NetworkEvent.UnregisterMachine, _commandFactory.Build<UnregisterMachineClientCommand>());
			_networkEventManager.RegisterEvent<MultiPlayerInputChangedDependency>(NetworkEvents.NetworkEvent.OtherPlayerInput, _commandFactory.Build<ReceivePlayerInputClientCommand>());
			_networkEventManager.RegisterEvent<DestroyCubeDependency>(NetworkEvents.NetworkEvent.DestroyCube, _commandFactory.Build<DestroyCubeClientCommand>());
			_networkEventManager.RegisterEvent<WeaponFireEffectDependency>(NetworkEvents.NetworkEvent.OnWeaponFired, _commandFactory.Build<PlayLocalWeaponFireEffectClientCommand>());
			_networkEventManager.RegisterEvent<FireMissDependency>(NetworkEvents.NetworkEvent.WeaponFireMiss, _commandFactory.Build<FireMissClientCommand>());
			_networkEventManager.RegisterEvent<RailGunChargeStateDependency>(NetworkEvents.NetworkEvent.SetRailGunChargeState, _commandFactory.Build<SetRailGunChargeStateClientCommand>());
			_networkEventManager.RegisterEvent<NanoBeamStateDependency>(NetworkEvents.NetworkEvent.SetNanoBeamState, _commandFactory.Build<SetNanoBeamStateClientCommand>()); 
			// Three separate event ids share BeamHitsDependency, and each is routed by its id to
			// its own hit command.
			_networkEventManager.RegisterEvent<BeamHitsDependency>(NetworkEvents.NetworkEvent.NanoBeamHits, _commandFactory.Build<NanoBeamHitsClientCommand>()); 
			_networkEventManager.RegisterEvent<BeamHitsDependency>(NetworkEvents.NetworkEvent.BaseNanoBeamHits, _commandFactory.Build<NanoBeamHitsBaseClientCommand>()); 
			_networkEventManager.RegisterEvent<BeamHitsDependency>(NetworkEvents.NetworkEvent.TowerNanoBeamHits, _commandFactory.Build<NanoBeamHitsTowerClientCommand>()); 
			// Two event ids share GameTimeDependency, one for the countdown to the start and one
			// for the time left in the game.
			_networkEventManager.RegisterEvent<GameTimeDependency>(NetworkEvents.NetworkEvent.TimeToGameStart, _commandFactory.Build<UpdateTimeToGameStartClientCommand>());
			_networkEventManager.RegisterEvent<GameTimeDependency>(NetworkEvents.NetworkEvent.TimeTillGameIsOver, _commandFactory.Build<UpdateCurrentGameTimeClientCommand>());
			_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.PlayerOutOfTime, _commandFactory.Build<TriggerGameEndNoResultClientCommand>());
			_networkEventManager.RegisterEvent<LobbyCountdownStateDependency>(NetworkEvents.NetworkEvent.SetLobbyCountdownState, _commandFactory.Build<SetLobbyCountdownStateCommand>());

			// Supernova win and loss events and the domination state change are registered only
			// for arena-style modes.
			if (GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
			{
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.TriggerGameWonBaseSupernova, _commandFactory.Build<TeamWonBaseSupernovaClientCommand>());
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.TriggerGameLostBaseSupernova, _commandFactory.Build<TeamLostBaseSupernovaClientCommand>()); 
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.DominationStateChange, _commandFactory.Build<DominationStateChangeClientCommand>());
			}
			// Deathmatch-style modes use the TDM win and loss commands, and every other mode,
			// arena included, uses the general ones. The draw command is the same in both
			// branches.
			if(GameModeUtil.IsDeathmatchStyle(WorldSwitching.GetGameModeType()))
			{
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.TriggerGameWon, _commandFactory.Build<TriggerGameWonClientCommandTDM>());
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.TriggerGameLost, _commandFactory.Build<TriggerGameLostClientCommandTDM>());
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.TriggerGameDraw, _commandFactory.Build<TriggerGameDrawClientCommand>());
			}
			else
			{
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.TriggerGameWon, _commandFactory.Build<TriggerGameWonClientCommand>());
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.TriggerGameLost, _commandFactory.Build<TriggerGameLostClientCommand>());
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.TriggerGameDraw, _commandFactory.Build<TriggerGameDrawClientCommand>());
			}


			// Base-capture events depend on HasTeamBases, which is a separate check from arena
			// style, so they are not tied to that mode family.
			if (GameModeUtil.HasTeamBases(WorldSwitching.GetGameModeType()))
			{
				_networkEventManager.RegisterEvent<TeamBaseStateDependency>(NetworkEvents.NetworkEvent.UpdateBaseCapture, _commandFactory.Build<UpdateTeamBaseProgressClientCommand>());
				_networkEventManager.RegisterEvent<TeamBaseStateDependency>(NetworkEvents.NetworkEvent.BeginBaseCapture, _commandFactory.Build<OnTeamBaseCaptureStartedClientCommand>());
				_networkEventManager.RegisterEvent<TeamBaseStateDependency>(NetworkEvents.NetworkEvent.ResetBaseCapture, _commandFactory.Build<OnTeamBaseCaptureResetClientCommand>());
				_networkEventManager.RegisterEvent<TeamBaseStateDependency>(NetworkEvents.NetworkEvent.StopBaseCapture, _commandFactory.Build<OnTeamBaseCaptureStoppedClientCommand>());
				_networkEventManager.RegisterEvent<TeamBaseStateDependency>(NetworkEvents.NetworkEvent.CaptureBaseSection, _commandFactory.Build<OnTeamBaseSectionCompleteClientCommand>());
				_networkEventManager.RegisterEvent<TeamBaseStateDependency>(NetworkEvents.NetworkEvent.CaptureBase, _commandFactory.Build<OnTeamBaseCaptureCompleteClientCommand>());
				_networkEventManager.RegisterEvent<TeamBaseStateDependency>(NetworkEvents.NetworkEvent.SyncBaseStatus, _commandFactory.Build<InitialiseTeamBaseClientCommand>());
			}
			// PingReceived and OnPingRequestAck share RequestPingDependency but are bound to
			// different commands.
			_networkEventManager.RegisterEvent<RequestPingDependency>(NetworkEvents.NetworkEvent.PingReceived, _commandFactory.Build<RespondToPingRequestClientCommand>());

			_networkEventManager.RegisterEvent<RequestPingDependency>(NetworkEvents.NetworkEvent.OnPingRequestAck, _commandFactory.Build<SetClientPingClientCommand>());

			_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.StopMachineSync, _commandFactory.Build<StopSyncingClientCommand>());
			// The warning command receives a game object factory resolved from the container at
			// registration time.
			_networkEventManager.RegisterEvent<StringCodeDependency>(NetworkEvents.NetworkEvent.GameServerNotification, _commandFactory.Build<DisplayGameServerWarningClientCommand>(_container.Build<IGameObjectFactory>()));
			_networkEventManager.RegisterEvent<ThreateningTheBaseCommandDependency>(NetworkEvents.NetworkEvent.EnemyIsThreateningTheBase, _commandFactory.Build<DefendTheBaseClientCommand>());

			_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.EnemySpotted, _commandFactory.Build<EnemySpottedReceivedClientCommand>());
            _networkEventManager.RegisterEvent<PointsAwardedClientCommandDependency>(NetworkEvents.NetworkEvent.PointsAwarded, _commandFactory.Build<PointsAwardedClientCommand>());
            _networkEventManager.RegisterEvent<KillConfirmedClientCommandDependency>(NetworkEvents.NetworkEvent.KillConfirmed, _commandFactory.Build<KillConfirmedClientCommand>());
            // SavedBonusPointsReceived uses the base NetworkDependency type rather than a
            // dedicated dependency.
            _networkEventManager.RegisterEvent<NetworkEvents.NetworkDependency>(NetworkEvents.NetworkEvent.SavedBonusPointsReceived, _commandFactory.Build<BonusSavedClientCommand>());
			_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.RectifyMachineOrientation, _commandFactory.Build<RemoteAlignmentRectifierClientcommand>());
            _networkEventManager.RegisterEvent<AwardedClockCyclesConfirmedDependency>(NetworkEvents.NetworkEvent.ClockCyclesBonusConfirmed, _commandFactory.Build<ClockCyclesBonusConfirmedCommand>());
            
			// Radar detection and spotting confirmations share one dependency type but go to
			// separate commands.
			_networkEventManager.RegisterEvent<RadarDetectionConfirmedDependency>(NetworkEvents.NetworkEvent.RadarDetectionConfirmed, _commandFactory.Build<RadarDetectionConfirmedClientCommand>());
			_networkEventManager.RegisterEvent<RadarDetectionConfirmedDependency>(NetworkEvents.NetworkEvent.SpottingConfirmed, _commandFactory.Build<SpottingConfirmedClientCommand>());
			_networkEventManager.RegisterEvent<SyncManyPlayerBattleScoreDataDependency>(NetworkEvents.NetworkEvent.SyncPlayerBattleScoreData, _commandFactory.Build<SyncPlayerBattleScoreDataCommand>());

			// Target score and team score are registered only for deathmatch-style modes.
			if(GameModeUtil.IsDeathmatchStyle(WorldSwitching.GetGameModeType()))
			{
				_networkEventManager.RegisterEvent<TargetScoreDependency>(NetworkEvents.NetworkEvent.TargetScore, _commandFactory.Build<SetTargetScoreCommand>());
				_networkEventManager.RegisterEvent<TeamScoreDependency>(NetworkEvents.NetworkEvent.TeamScore, _commandFactory.Build<SetTeamScoreCommand>());
			}

			// During a replayed simulation, EnemySpottedRequest is bound to the same command as
			// EnemySpotted.
			if(WorldSwitching.GetGameState() == GameState.SimulationReplay)
			{
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.EnemySpottedRequest, _commandFactory.Build<EnemySpottedReceivedClientCommand>());
			}

			// Networked force events go to NetworkedForceApplier, which the command factory builds
			// like the other commands.
			_networkEventManager.RegisterEvent<CustomClasses.NetPhysics.PhysicsAddForceDependency>(NetworkEvents.NetworkEvent.AddForceNetworked, _commandFactory.Build<CustomClasses.NetPhysics.NetworkedForceApplier>());
			_networkEventManager.RegisterEvent<WeaponryStatusChangeDependency>(NetworkEvents.NetworkEvent.WeaponryStatusChange, _commandFactory.Build<WeaponryStatusChangeClientCommand>());

			// This whole block is registered only when the replay compatibility version is at
			// least 6400. Below that value, none of these event ids gets a command here.
			if(ReplayStatic.CompatibilityGameVersion >= 6400)
			{
				_networkEventManager.RegisterEvent<MultiMessageDependency>(NetworkEvents.NetworkEvent.MultiMessage, _commandFactory.Build<MultiMessageClientCommand>());
				_networkEventManager.RegisterEvent<PlayerModifierSetDependency>(NetworkEvents.NetworkEvent.PlayerModifierSetNetworked, _commandFactory.Build<PlayerModifierSetClientCommand>());
				_networkEventManager.RegisterEvent<PlayerModifierRemoveDependency>(NetworkEvents.NetworkEvent.PlayerModifierRemoveNetworked, _commandFactory.Build<PlayerModifierRemoveClientCommand>());
                _networkEventManager.RegisterEvent<RepairZoneSpawnDataDependency>(NetworkEvents.NetworkEvent.SpawnRepairZones, _commandFactory.Build<SpawnRepairZonesCommand>());
                _networkEventManager.RegisterEvent<InRepairZoneStateDependency>(NetworkEvents.NetworkEvent.SetInRepairZoneState, _commandFactory.Build<InRepairZoneStateCommand>());
                _networkEventManager.RegisterEvent<RepairZoneCooldownDependency>(NetworkEvents.NetworkEvent.SetRepairZoneCooldown, _commandFactory.Build<SetRepairZoneCooldownCommand>());
				// Repair zones reuse HealedCubesDependency, the same type the fusion-shield
				// healed-cubes event uses.
				_networkEventManager.RegisterEvent<HealedCubesDependency>(NetworkEvents.NetworkEvent.SetRepairZoneHealedCubes, _commandFactory.Build<SetRepairZoneHealedCubesClientCommand>());

				_networkEventManager.RegisterEvent<HealAuraStartDependency>(NetworkEvents.NetworkEvent.HealAuraStart, _commandFactory.Build<HealAuraStartClientCommand>());
				_networkEventManager.RegisterEvent<PlayerIdDependency>(NetworkEvents.NetworkEvent.HealAuraEnd, _commandFactory.Build<HealAuraEndClientCommand>());
				_networkEventManager.RegisterEvent<HealAuraHealingDependency>(NetworkEvents.NetworkEvent.HealAuraResponse, _commandFactory.Build<HealAuraResponseClientCommand>());

				_networkEventManager.RegisterEvent<PowerUpDatabaseDependency>(NetworkEvents.NetworkEvent.PowerUpDatabaseInit, _commandFactory.Build<PowerUpDatabaseInitClientCommand>());
				_networkEventManager.RegisterEvent<SpawnPowerUpDependency>(NetworkEvents.NetworkEvent.SpawnPowerUp, _commandFactory.Build<SpawnPowerUpClientCommand>());
				_networkEventManager.RegisterEvent<DespawnPowerUpDependency>(NetworkEvents.NetworkEvent.DespawnPowerUp, _commandFactory.Build<DespawnPowerUpClientCommand>());
				_networkEventManager.RegisterEvent<PlayerPickupPowerUpDependency>(NetworkEvents.NetworkEvent.PlayerPickupPowerUp, _commandFactory.Build<PlayerPickupPowerUpClientCommand>());
			}
		}

		/// <summary>
		/// Binds local events on the shared dispatcher. In live play, OnMachineSpawned gets three
		/// commands: register the own machine, send it to the server, and create input with
		/// _datasender. Playback gets only the registration, since no data sender exists then.
		/// </summary>
		void RegisterLocalEvents()
		{
			bool isPlayback = (ReplayManager.Status == ReplayStatus.Playback);

			if(!isPlayback)
			{
				_eventDispatcher.Add<NetworkEvents.NetworkLocalEvent>(NetworkEvents.NetworkLocalEvent.OnMachineSpawned, _commandFactory.Build<RegisterOwnMachineCommand>());
				_eventDispatcher.Add<NetworkEvents.NetworkLocalEvent>(NetworkEvents.NetworkLocalEvent.OnMachineSpawned, _commandFactory.Build<SendMachineToServerClientCommand>());
				_eventDispatcher.Add<NetworkEvents.NetworkLocalEvent>(NetworkEvents.NetworkLocalEvent.OnMachineSpawned, _commandFactory.Build<InstantiatePlayerInputClientCommand>(_datasender));
				// Only live play shows the disconnection error, but both modes still bind
				// OnConnectionLost to HandleNetworkErrorClientCommand below.
				_eventDispatcher.Add<NetworkEvents.NetworkEvent>(NetworkEvents.NetworkEvent.OnConnectionLost, _commandFactory.Build<DisplayServerDisconnectionErrorCommand>(_container.Build<IGameObjectFactory>()));

			}
			else
				_eventDispatcher.Add<NetworkEvents.NetworkLocalEvent>(NetworkEvents.NetworkLocalEvent.OnMachineSpawned, _commandFactory.Build<RegisterOwnMachineCommand>());
			
			// A failed connection shows an info message and also runs the error handler. Three
			// connection events (failed, lost and disconnected) are each bound to
			// HandleNetworkErrorClientCommand.
			_eventDispatcher.Add<NetworkEvents.NetworkEvent>(NetworkEvents.NetworkEvent.OnFailedToConnectToServer, _commandFactory.Build<DisplayFailedToConnectToServerInfoCommand>(_container.Build<IGameObjectFactory>()));
			_eventDispatcher.Add<NetworkEvents.NetworkEvent>(NetworkEvents.NetworkEvent.OnConnectionLost, _commandFactory.Build<HandleNetworkErrorClientCommand>());
			_eventDispatcher.Add<NetworkEvents.NetworkEvent>(NetworkEvents.NetworkEvent.OnFailedToConnectToServer, _commandFactory.Build<HandleNetworkErrorClientCommand>());
			_eventDispatcher.Add<NetworkEvents.NetworkEvent>(NetworkEvents.NetworkEvent.OnDisconnectedFromServer, _commandFactory.Build<HandleNetworkErrorClientCommand>());
		}

		//--Member Fields--//
		IEntitySystemContext _root;
		/// <summary>
		/// Its concrete type selects the status handler, and it is passed to the real connection.
		/// </summary>
		INetworkManager _networkManager;

		/// <summary>
		/// Resolves the event manager, the command factory and the game object factories, and
		/// injects the network components and the data sender.
		/// </summary>
		IContainer _container;

		/// <summary>
		/// Holds the mock connection in playback and the Unity connection otherwise; Start and the
		/// disconnection component use it.
		/// </summary>
		INetworkConnectionClient _networkConnection;
		/// <summary>
		/// Null when the network manager is neither the Unity nor the Riptide type.
		/// </summary>
		IConnectionStatusHandlerClient _connectionStatusHandler;
		/// <summary>
		/// Created once and shared by the connection, the status handlers,
		/// InitialSpawnPlayerMachineCommand and every local registration.
		/// </summary>
		IEventDispatcher _eventDispatcher;
		/// <summary>
		/// Resolved from the container; every remote event binding goes through it.
		/// </summary>
		INetworkEventManagerClient _networkEventManager;
		/// <summary>
		/// Null in playback, because the data sender is created only for live play.
		/// </summary>
		DataSenderClientUnity _datasender;

		/// <summary>
		/// Builds every command bound to remote and local events, some of them with constructor
		/// arguments.
		/// </summary>
		ICommandFactory _commandFactory;
		/// <summary>
		/// Used only to give the ticker factory the existing ServerTimeClientTicker instance.
		/// </summary>
		IMonoBehaviourFactory _monoBehaviourFactory;
	}
}
