using CustomClasses.Simulation.RobotSwitching;
using Framework.Communication.Dispatcher;
using NetworkEvents;
using Simulation;
using Svelto.Command;
using Svelto.IoC;

/// <summary>
/// Network bootstrap of a single-player battle: no connection is opened. The requests the client
/// sends are answered by the server mock's commands, and Start asks it for the first spawn point.
/// No server counts a practice battle down: it starts with that request.
/// </summary>
sealed class NetworkInitialisationMockClientUnity : INetworkInitialisation
{
	public NetworkInitialisationMockClientUnity(IContainer container)
	{
		_eventDispatcher = new EventDispatcher();
		_commandFactory = container.Build<ICommandFactory>();
		_networkEventManagerClient = container.Build<INetworkEventManagerClient>();
		_networkEventManagerServer = container.Build<INetworkEventManagerServer>();
		_gameStartDispatcher = container.Build<GameStartDispatcher>();

		RegisterServerEvents();
		RegisterClientEvents();
	}

	public void Start()
	{
		_commandFactory.Build<RequestSpawnPointCommand>().Execute();
		_gameStartDispatcher.OnGameStart();
	}

	void RegisterServerEvents()
	{
		_networkEventManagerServer.RegisterEvent<SpawnPointRequestDependency>(NetworkEvent.RequestSpawnPoint, _commandFactory.Build<GetFreeSpawnPointSingleplayerCommand>());
		_networkEventManagerServer.RegisterEvent<RadarDetectionDependency>(NetworkEvent.RequestFirstRadarDetection, _commandFactory.Build<RadarDetectionServerMockCommand>());
		_networkEventManagerServer.RegisterEvent<RadarDetectionDependency>(NetworkEvent.RequestFirstSpotting, _commandFactory.Build<SpottingRequestServerMockCommand>());
		_networkEventManagerServer.RegisterEvent<ClockCyclesRequestDependency>(NetworkEvent.AwardClockCyclesRequest, _commandFactory.Build<ClockCyclesBonusRequestServerMockCommand>());
		_networkEventManagerServer.RegisterEvent<SwitchMachineRequestDependency>(NetworkEvent.SwitchMachine, _commandFactory.Build<SwitchMachineMockCommand>());
	}

	void RegisterClientEvents()
	{
		_networkEventManagerClient.RegisterEvent<SpawnPointDependency>(NetworkEvent.FreeSpawnPoint, _commandFactory.Build<InitialSpawnPlayerMachineSingleplayerCommand>(_eventDispatcher));
		_eventDispatcher.Add<NetworkLocalEvent>(NetworkLocalEvent.OnMachineSpawned, _commandFactory.Build<RegisterOwnMachineCommand>());
	}

	readonly IEventDispatcher _eventDispatcher;
	readonly ICommandFactory _commandFactory;
	readonly INetworkEventManagerClient _networkEventManagerClient;
	readonly INetworkEventManagerServer _networkEventManagerServer;
	readonly GameStartDispatcher _gameStartDispatcher;
}
