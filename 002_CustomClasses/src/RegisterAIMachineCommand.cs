/*
 * Registers one preloaded machine for a given player id and team, always as machine id 0, in each
 * simulation container the command is injected with. The constructor only stores its arguments,
 * and all work happens in Execute once the properties are injected. After registration the board
 * is recoloured by team and activated. The spawn dispatcher is told last, when the containers
 * already hold this machine's data.
 */
using Simulation;
using Svelto.Command;
using Svelto.IoC;

internal sealed class RegisterAIMachineCommand : ICommand
{
    private int _player;
    private int _team;
    private string _name;
    private PreloadedMachine _preloadedMachine;

    [Inject]
    public DrivingSeatsContainer drivingSeatsContainer { private get; set; }
    [Inject]
    public PlayerKillsContainer playerKillsContainer { private get; set; }
    [Inject]
    public PlayerNamesContainer playerNamesContainer { private get; set; }
    [Inject]
    public TotalPlayerNamesContainer totalPlayerNamesContainer { private get; set; }
    [Inject]
    public PlayerModifierContainer playerModifiersContainer { private get; set; }
    [Inject]
    public LivePlayersContainer livePlayersContainer { private get; set; }
    [Inject]
    public MachineClusterContainer machineClusterContainer { private get; set; }
    [Inject]
    public RigidbodyDataContainer rigidbodyDataContainer { private get; set; }
    [Inject]
    public WeaponsContainer weaponsContainer { private get; set; }
    [Inject]
    public WeaponRaycastContainer weaponRaycastContainer { private get; set; }
    [Inject]
    public MachineRootContainer machineRootContainer { private get; set; }
    [Inject]
    public PlayerTeamsContainer playerTeamsContainer { private get; set; }
    [Inject]
    public NetworkMachineManager machineManager { private get; set; }
    [Inject]
    public WeaponListUtility weaponListUtility { private get; set; }
    [Inject]
    public MachineSpawnDispatcher machineDispatcher { private get; set; }
    [Inject]
    public CustomClasses.Simulation.MachinesContainer altMachinesContainer { private get; set; }
    [Inject]
    public MachineInfoContainer machineInfoContainer { private get; set; }
    [Inject]
    internal ManagerContainer managerContainer { private get; set; }

    public RegisterAIMachineCommand(int player, int team, string name, PreloadedMachine preloadedMachine)
    {
        _player = player;
        _team = team;
        _name = name;
        _preloadedMachine = preloadedMachine;
    }

    public void Execute()
    {
        Register();
    }

    private void Register()
    {
        // The player gets a machine count of one with machine 0 active, which matches the machine
        // id used in every registration below.
        altMachinesContainer.RegisterMachineCount(_player, 1);
        altMachinesContainer.SetActiveMachineId(_player, 0);
        // Each cube location under the board is tagged with this player and machine 0, the same
        // keys the containers use.
        foreach (var cubeGridLocation in _preloadedMachine.machineBoard.GetComponentsInChildren<CubeGridLocation>())
        {
            cubeGridLocation.machineId = 0;
            cubeGridLocation.playerId = _player;
        }

        // Weapons are generated from the machine model here, whereas the own-machine command
        // registers the preloaded weapon list.
        var weapons = weaponListUtility.GenerateWeaponList(_preloadedMachine.machineModel);
        var weaponRaycast = _preloadedMachine.machineBoard.GetComponent<WeaponRaycast>();

        weaponsContainer.RegisterWeapons(_player, 0, weapons);
        weaponRaycastContainer.RegisterWeaponRaycast(_player, 0, weaponRaycast);
        machineRootContainer.RegisterMachineRoot(TargetType.Player, _player, 0, _preloadedMachine.machineBoard);
        // The preloaded machine's first rigidbody entry is registered as the machine's body.
        rigidbodyDataContainer.RegisterRigidBodyData(TargetType.Player, _player, 0, _preloadedMachine.rbData[0].rigidBody);
        playerNamesContainer.RegisterPlayerName(_player, _name);
        totalPlayerNamesContainer.RegisterNewPlayer(_player, _name);
        playerKillsContainer.RegisterPlayerKills(_player, 0);
        playerTeamsContainer.RegisterPlayerTeam(TargetType.Player, _player, _team);
        machineInfoContainer.RegisterInfo(TargetType.Player, _player, 0, _preloadedMachine.machineInfo);
        machineClusterContainer.RegisterMachineCluster(TargetType.Player, _player, 0, _preloadedMachine.machineCluster);
        machineManager.RegisterMachineMap(TargetType.Player, _player, 0, _preloadedMachine.machineMap);
        drivingSeatsContainer.RegisterDrivingSeat(TargetType.Player, _player, 0, _preloadedMachine.drivingSeat);
        livePlayersContainer.MarkAsLive(TargetType.Player, _player);
        playerModifiersContainer.RegisterPlayer(_player);
        foreach (var manager in _preloadedMachine.machineInfo.managers)
        {
            managerContainer.RegisterManager(_player, 0, manager);
        }

        // The first argument is true when this team differs from the local player's team, so the
        // colours depend on which side the machine is on relative to the local player.
        TeamColourUtility.SetRobotTeamColors(playerTeamsContainer.GetPlayerTeam(TargetType.Player, playerTeamsContainer.localPlayerId) != _team, _preloadedMachine.machineBoard, _team);
        // Activated only after all registration above is done.
        _preloadedMachine.machineBoard.SetActive(true);

        // Raised last, after the board is active and all containers are filled.
        machineDispatcher.RaisePlayerSpawnedIn(_player, 0, _team, _name, _preloadedMachine);
    }
}
