/*
 * Registers the local player and each of their preloaded machines with the simulation containers
 * when a machine definition notification arrives. Execute sets the local and spectated player id
 * and registers the player once. For each machine it then registers and places it, hooks hint
 * events to its weapons, and hides every machine but the first. Afterwards it reports the game
 * entry and signals that the local player is registered. Machine 0 is the active machine: only it
 * is placed at the notified spawn point and given to the data sender as current. Inject must run
 * before Execute, since the steps read _dependency.
 */
using Simulation;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

internal sealed class RegisterOwnMachineCommand : ICommand, IMultiInjectableCommand
{
    /// <summary>
    /// RAYCAST_DIST limits the ground cast for the primary spawn, GROUND_CLEARANCE is the gap left
    /// under the body in SetSpawnPosition, and ROTATION_CAST_OFFSET puts extra machines at (0, -2,
    /// 0) before placement.
    /// </summary>
    const float RAYCAST_DIST = 16f;
    const float GROUND_CLEARANCE = 0.2f;
    const float ROTATION_CAST_OFFSET = 2f;

    private MachineDefinitionDependency _dependency;

    [Inject]
    public DrivingSeatsContainer drivingSeatsContainer { private get; set; }
    [Inject]
    public PlayerKillsContainer playerKillsContainer { private get; set; }
    [Inject]
    public PlayerNamesContainer playerNamesContainer { private get; set; }
    [Inject]
    public TotalPlayerNamesContainer totalPlayersContainer { private get; set; }
    [Inject]
    public LivePlayersContainer livePlayersContainer { private get; set; }
    [Inject]
    public PlayerModifierContainer playerModifiersContainer { private get; set; }
    [Inject]
    public NetworkMachineManager machineManager { private get; set; }
    [Inject]
    public PlayerTeamsContainer playerTeamsContainer { private get; set; }
    [Inject]
    public MachineClusterContainer machineClusterContainer { private get; set; }
    [Inject]
    public RigidbodyDataContainer rigidbodyDataContainer { private get; set; }
    [Inject]
    public ManagerContainer managerContainer { private get; set; }
    [Inject]
    public MachineRootContainer machineRootContainer { private get; set; }
    [Inject]
    public WeaponsContainer weaponsContainer { private get; set; }
    [Inject]
    public WeaponRaycastContainer weaponRaycastContainer { private get; set; }
    [Inject]
    public HintSystemController hintSystemController { private get; set; }
    [Inject]
    public RecordEnterGame enterGame { private get; set; }
    [Inject]
    public MachineSpawnDispatcher networkMachineDispatcher { private get; set; }
    [Inject]
    public MachinePreloader machinePreloader { private get; set; }
    [Inject]
    public PlayerMachineBuiltListener playerMachineBuilt { private get; set; }
    [Inject]
    public CustomClasses.Simulation.MachinesContainer altMachinesContainer { private get; set; }
    [Inject]
    public CameraHelper cameraHelper { private get; set; }
    [Inject]
    public MachineInfoContainer machineInfoContainer { private get; set; }
    [Inject]
    public Simulation.NetworkInputRecievedManager inputRecievedManager { private get; set; }
    [Inject]
    internal Simulation.SpectateTarget spectateTarget { private get; set; }
    [Inject]
    internal DataSenderClient dataSender { private get; set; }

    public ICommand Inject(params object[] notification)
    {
        // Only the first argument is read; a different type gives null, and an empty array throws.
        _dependency = notification[0] as MachineDefinitionDependency;
        return this;
    }

    public void Execute()
    {
        var owner = _dependency.owner;
        playerTeamsContainer.SetLocalId(owner);
        spectateTarget.SetTarget(owner);

        string playerName = LobbyClientUnity.PlayerName;
        int teamId = LobbyClientUnity.GetMyTeam();
        bool amIBoss = LobbyClientUnity.GetAmIBoss();
        int machineCount = machinePreloader.GetMachineCount(playerName);

        // Player data is registered once, with the preloader's machine count, so the machine ids
        // in the loop run from 0 to count - 1.
        RegisterPlayer(owner, teamId, playerName, machineCount);

        for (int machineId = 0; machineId < machineCount; machineId++)
        {
            Utility.Console.Log(string.Format("Registering own machine {0}", machineId));
            PreloadedMachine preloadedMachine = machinePreloader.GetPreloadedMachine(playerName, machineId);
            // Activated before any lookup, because GetComponentsInChildren without includeInactive
            // skips inactive objects, so child components on the board would otherwise not be
            // found.
            preloadedMachine.machineBoard.SetActive(true);

            GameObject machineRoot = GameUtility.GetMachineRoot(preloadedMachine.machineInfo.DrivingSeat);

            RegisterMachine(owner, machineId, preloadedMachine, machineRoot);
            InitialiseMachine(owner, teamId, machineId, preloadedMachine);

            BaseWeapon[] weapons = machineRoot.GetComponentsInChildren<BaseWeapon>();
            hintSystemController.InitialiseMachineEvents(weapons);

            // Only machine 0 stays active; the others are deactivated again once they are
            // registered and placed.
            if (machineId != 0)
            {
                preloadedMachine.machineBoard.SetActive(false);
            }

            // In replay state, the input wrapper on each machine's first rigidbody is registered
            // for the owner.
            if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
            {
                MachineInputWrapperRemoteClient machineInputWrapperRemoteClient = preloadedMachine.rbData[0].rigidBody.GetComponent<MachineInputWrapperRemoteClient>();
                inputRecievedManager.RegisterUsersInputWrapper(owner, machineInputWrapperRemoteClient);
            }
        }

        // Boss status is reported only when the battle is a boss battle and the lobby says this
        // player is the boss.
        enterGame.ReportEnterGame(WorldSwitching.IsMultiplayer(), WorldSwitching.IsRanked(), WorldSwitching.IsBossBattle() && amIBoss);

        // Signalled last, after every machine is registered and placed.
        playerMachineBuilt.LocalPlayerRegisterred(owner);
    }

    private void InitialiseMachine(int owner, int teamId, int machineId, PreloadedMachine preloadedMachine)
    {
        foreach (var cubeGridLocation in preloadedMachine.machineBoard.GetComponentsInChildren<CubeGridLocation>())
        {
            cubeGridLocation.machineId = machineId;
            cubeGridLocation.playerId = owner;
        }

        InitialiseWheelsAndTracks(preloadedMachine);

        preloadedMachine.setRigidbodyValues(false, false);

        // Machine 0 goes to the notified spawn point; SetSpawnPosition takes the values by ref, so
        // the adjusted values are written back into _dependency.
        if (machineId == 0)
        {
            GameUtility.SetSpawnPosition(preloadedMachine, ref _dependency.spawnRotation, ref _dependency.spawnPosition, RAYCAST_DIST, null);
            preloadedMachine.rbData[0].rigidBody.position = _dependency.spawnPosition;
            preloadedMachine.rbData[0].rigidBody.rotation = _dependency.spawnRotation;
        }
        else
        {
            // Other machines start at (0, -2, 0) with identity rotation and a 0.1 cast distance;
            // Execute deactivates them afterwards.
            var rotation = Quaternion.identity;
            var position = Vector3.up * -ROTATION_CAST_OFFSET;
            GameUtility.SetSpawnPosition(preloadedMachine, ref rotation, ref position, 0.1f, null);
            preloadedMachine.rbData[0].rigidBody.position = position;
            preloadedMachine.rbData[0].rigidBody.rotation = rotation;
        }

        // The first argument is false, the same value the AI command computes for a machine on the
        // local player's team.
        TeamColourUtility.SetRobotTeamColors(false, preloadedMachine.machineBoard, teamId);

        networkMachineDispatcher.RaisePlayerSpawnedIn(owner, machineId, teamId, LobbyClientUnity.PlayerName, preloadedMachine);
    }

    private void InitialiseWheelsAndTracks(PreloadedMachine preloadedMachine)
    {
        TankTrackGraphics.UpdateTrackGraphics(preloadedMachine, cameraHelper);

        // The motor audio component is optional; if it is missing, this step does nothing.
        var trackAudio = preloadedMachine.rbData[0].rigidBody.gameObject.GetComponent<MachineMotorAudio>();
        if (trackAudio != null)
            trackAudio.Initialize(true);
    }

    private void RegisterPlayer(int owner, int teamId, string playerName, int machineCount)
    {
        altMachinesContainer.RegisterMachineCount(owner, machineCount);
        altMachinesContainer.SetActiveMachineId(owner, 0);
        playerNamesContainer.RegisterPlayerName(owner, playerName);
        totalPlayersContainer.RegisterNewPlayer(owner, playerName);
        // The kill count comes from the notification instead of starting at zero as in the AI
        // command.
        playerKillsContainer.RegisterPlayerKills(owner, _dependency.killCount);
        playerTeamsContainer.RegisterPlayerTeam(TargetType.Player, owner, teamId);
        livePlayersContainer.MarkAsLive(TargetType.Player, owner);
        playerModifiersContainer.RegisterPlayer(owner);
    }

    private void RegisterMachine(int playerId, int machineId, PreloadedMachine preloadedMachine, GameObject machineRoot)
    {
        var weaponRaycast = machineRoot.GetComponent<WeaponRaycast>();

        rigidbodyDataContainer.RegisterRigidBodyData(TargetType.Player, playerId, machineId, preloadedMachine.rbData[0].rigidBody);
        weaponRaycastContainer.RegisterWeaponRaycast(playerId, machineId, weaponRaycast);
        // The motion sender sends the active machine's motion: machine 0 until a switch.
        dataSender.rbs[machineId] = preloadedMachine.rbData[0].rigidBody;
        dataSender.weaponRaycasts[machineId] = weaponRaycast;
        // Machine 0 also becomes the sender's current body and raycast; the other machines are
        // only stored in the arrays, which need at least machineCount slots.
        if (machineId == 0)
        {
            dataSender.SetRB(preloadedMachine.rbData[0].rigidBody);
            dataSender.currentWeaponRaycast = weaponRaycast;
        }
        machineClusterContainer.RegisterMachineCluster(TargetType.Player, playerId, machineId, preloadedMachine.machineCluster);
        machineRootContainer.RegisterMachineRoot(TargetType.Player, playerId, machineId, preloadedMachine.machineBoard);
        weaponsContainer.RegisterWeapons(playerId, machineId, preloadedMachine.weaponList);
        machineManager.RegisterMachineMap(TargetType.Player, playerId, machineId, preloadedMachine.machineMap);
        drivingSeatsContainer.RegisterDrivingSeat(TargetType.Player, playerId, machineId, preloadedMachine.drivingSeat);
        machineInfoContainer.RegisterInfo(TargetType.Player, playerId, machineId, preloadedMachine.machineInfo);

        for (int i = 0; i < preloadedMachine.machineInfo.managers.Count; i++)
        {
            managerContainer.RegisterManager(playerId, machineId, preloadedMachine.machineInfo.managers[i]);
        }
    }

    /// <summary>
    /// Places a rigidbody for spawning. A non-primary body goes to the origin with no rotation; the
    /// primary body is lowered onto the ground below the notified spawn point.
    /// </summary>
    private void SetSpawnPosition(Rigidbody rb, MachineInfo machineInfo, bool primary)
    {
        if (!primary)
        {
            rb.position = Vector3.zero;
            rb.rotation = Quaternion.identity;
            return;
        }

        Quaternion rotation = _dependency.spawnRotation;
        Vector3 position = _dependency.spawnPosition;

        // raycast to make sure we're not spawning inside things like the ramp
        Vector3 castStart = position + Vector3.up * machineInfo.MachineHeight;
        // The centre-of-mass offset in world orientation; at the end it is subtracted so that the
        // centre of mass, not the pivot, lands on the target point.
        Vector3 centerOfMass = rotation * rb.centerOfMass;
        RaycastHit hit;
        if (Physics.Raycast(castStart, Vector3.down, out hit, RAYCAST_DIST, GameLayers.INTERACTIVE_ENVIRONMENT))
        {
            // Tilts the spawn rotation to match the ground normal, and tilts the centre-of-mass
            // offset with it.
            Quaternion hitRot = Quaternion.FromToRotation(Vector3.up, hit.normal);
            rotation = hitRot * rotation;
            centerOfMass = hitRot * centerOfMass;

            // Example: a height of 3 and a hit distance of 5 give adjDist 2, the gap from the
            // spawn point to the ground. With a bottom offset of 0.5, clearance is 1.5, so the
            // point moves down 1.3 along the tilted up axis and leaves a 0.2 gap.
            float adjDist = hit.distance - machineInfo.MachineHeight;
            float clearance = adjDist - machineInfo.MachineCOMBottomOffset;
            // Yaw is dropped, so the move follows only the pitch and roll of the tilted rotation.
            Vector3 rotatedUp = Quaternion.Euler(rotation.eulerAngles.x, 0, rotation.eulerAngles.z) * Vector3.up;
            position -= rotatedUp * (clearance - GROUND_CLEARANCE);
        }

        // With no ground hit, the notified point is used as is, apart from the centre-of-mass
        // shift.
        rb.position = position - centerOfMass;
        rb.rotation = rotation;
    }
}
