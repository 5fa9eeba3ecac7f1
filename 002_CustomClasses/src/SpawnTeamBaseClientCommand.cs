/*
 * Spawns the two team bases on the client, then builds and runs a RequestFusionTowerClientCommand.
 * Inject must be called with a GetTeamBaseDependency before Execute, because every spawn step
 * reads positions, rotations, damage, health and shield settings from it. Each base takes its
 * preloaded machine from NormalModePreloader and activates it. Its parts are registered in the
 * shared containers under TargetType.TeamBase, its rigidbody is placed, and its colours are set by
 * whether the local player is on that team. Last, a spawn event is raised and any sync damage is
 * applied.
 */
using System;
using UnityEngine;
using LobbyServiceLayer;

internal sealed class SpawnTeamBaseClientCommand: Svelto.Command.ICommand, Svelto.Command.IInjectableCommand
{
    /// <summary>
    /// Extra amount subtracted from the rigidbody's y position after the seat-based placement in
    /// ApplyRigidbodyTransform.
    /// </summary>
    const float HEIGHT_OFFSET = 2.4f;

    GetTeamBaseDependency _dependency;

    [Svelto.IoC.Inject]
    public MachineClusterContainer machineClusterContainer
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    public DrivingSeatsContainer drivingSeatsContainer
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    public MachineSimulationBuilder machineSimulationBuilder
    {
        private get;
        set;
    }   

    [Svelto.IoC.Inject]
    public WeaponListUtility weaponListUtility
    {
        private get;
        set;
    }  

    [Svelto.IoC.Inject]
    public MachineRootContainer machineRootContainer
    {
        private get;
        set;
    }    

	[Svelto.IoC.Inject]
	public RigidbodyDataContainer rigidbodyDataContainer
	{
		private get;
		set;
	}

    [Svelto.IoC.Inject]
    public LivePlayersContainer livePlayersContainer
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    public MachineInfoContainer machineInfoContainer
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    public NetworkMachineManager machineManager
    {
        private get;
        set;
    }
        
    [Svelto.IoC.Inject]
    public TeamBaseData teamBaseData
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    internal MinimapPresenter minimapPresenter
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    public Svelto.Command.ICommandFactory cmdFactory
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    public ILobbyRequestFactory lobbyServiceFactory
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    public Simulation.TeamBaseDestructionAudioTrigger destroyedCubeAudioTrigger
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    public Svelto.IoC.IGameObjectFactory gameObjectFactory
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    internal Simulation.FusionShieldsObserver shieldsObserver
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    internal MachineSpawnDispatcher spawnDispatcher
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    public ApplySyncDamage applySyncDamage
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    public NormalModePreloader normalModePreloader
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject]
    public PlayerTeamsContainer playerTeamsContainer
    {
        private get;
        set;
    }

    public Svelto.Command.ICommand Inject<T>(T dependency)
    {
        // Any dependency that is not a GetTeamBaseDependency leaves _dependency null, and Execute
        // reads it on its first step.
        _dependency = dependency as GetTeamBaseDependency;

        // Returning this allows Inject(...).Execute() to be chained by the command factory caller.
        return this;
    }

    public void Execute()
    {
        // The bases are spawned and registered before the fusion tower request is built and run.
        SpawnBases();

        RequestFusionTowerClientCommand requestFusionTowerCommand = cmdFactory.Build<RequestFusionTowerClientCommand>();
        requestFusionTowerCommand.Execute();
    }

    void SpawnBases()
    {
        // Health values are stored first because BuildTeamBase reads teamBaseData.protoniumHealth
        // for every cube.
        SetTeamBaseData();
        // Base id and team id are equal here, and the id indexes the dependency's positions,
        // rotations and damage arrays, so each needs at least two entries.
        BuildTeamBase(0, 0);
        BuildTeamBase(1, 1);
    }

    void SetTeamBaseData()
    {
        teamBaseData.protoniumHealth = _dependency.protoniumCubeHealth;
        teamBaseData.neutralProtoniumHealthScalar = _dependency.neutralProtoniumHealthScalar;
    }

    void BuildTeamBase(int baseId, int teamId)
    {
        bool isMyTeam = IsMyTeam(teamId);
        // A spectator sees base 0 coloured as friendly through showMe. isMyTeam stays false, so
        // the minimap and the shield still treat that base as enemy.
        bool showMe = isMyTeam;
        if (LobbyClientUnity.GetMyTeam() == (int)LobbyServiceLayer.Team.Spectator && baseId == 0)
            showMe = true;
        playerTeamsContainer.RegisterPlayerTeam(TargetType.TeamBase, baseId, teamId);
        PreloadedMachine preloadedMachine = normalModePreloader.GetPreloadedBase(baseId);
        preloadedMachine.machineBoard.SetActive(true);
        SetAllCubesHealth(preloadedMachine.allCubes, teamBaseData.protoniumHealth);
        RegisterBaseData(preloadedMachine, baseId);
        // The position and rotation are given for the driving seat; ApplyRigidbodyTransform turns
        // them into the rigidbody pose.
        ApplyRigidbodyTransform(baseId, preloadedMachine, _dependency.positions[baseId], _dependency.rotations[baseId]);
        minimapPresenter.RegisterBasePosition(_dependency.positions[baseId], isMyTeam);
        SetBaseColour(showMe, preloadedMachine, teamId);
        SetBeamColour(showMe, preloadedMachine.drivingSeat);
        // AddFusionShield receives baseId as its teamId argument.
        if (_dependency.hasFusionShield)
            AddFusionShield(isMyTeam, preloadedMachine.drivingSeat, baseId);
        destroyedCubeAudioTrigger.AddBase(baseId, preloadedMachine.drivingSeat.gameObject);
        spawnDispatcher.RaiseEntitySpawnedIn(TargetType.TeamBase, baseId, baseId, preloadedMachine);
        // Without an injected ApplySyncDamage the base spawns with no damage applied and only a
        // warning is logged.
        if (applySyncDamage != null) {
            applySyncDamage.Apply(_dependency.damage[baseId], preloadedMachine, TargetType.TeamBase, baseId);
        }
        else {
            Utility.Console.LogWarning("ApplyDamageSync missing - not applying sync damage.");
        }
    }

    private void SetAllCubesHealth(Svelto.DataStructures.FasterList<InstantiatedCube> allCubes, int health)
    {
        // Both health and totalHealth are set, so each cube starts at full health with the
        // protonium value.
        for (int i = 0; i < allCubes.Count; i++)
        {
            allCubes[i].health = health;
            allCubes[i].totalHealth = health;
        }
    }
    /// <summary>
    /// Every registration uses baseId as owner and 0 as the second index, and only the first
    /// rigidbody entry is registered; the base is marked live last.
    /// </summary>
    void RegisterBaseData(PreloadedMachine preloadedMachine, int baseId)
    {
		machineClusterContainer.RegisterMachineCluster(TargetType.TeamBase, baseId, 0, preloadedMachine.machineCluster);
		machineRootContainer.RegisterMachineRoot(TargetType.TeamBase, baseId, 0, preloadedMachine.machineBoard);
		rigidbodyDataContainer.RegisterRigidBodyData(TargetType.TeamBase, baseId, 0, preloadedMachine.rbData[0].rigidBody);
        machineInfoContainer.RegisterInfo(TargetType.TeamBase, baseId, 0, preloadedMachine.machineInfo);
        machineManager.RegisterMachineMap(TargetType.TeamBase, baseId, 0, preloadedMachine.machineMap);
        drivingSeatsContainer.RegisterDrivingSeat(TargetType.TeamBase, baseId, 0, preloadedMachine.drivingSeat);
        livePlayersContainer.MarkAsLive(TargetType.TeamBase, baseId);
    }

    void AddFusionShield(bool isAlly, Transform drivingSeat, int teamId)
    {
        GameObject fusionShield = isAlly ? gameObjectFactory.Build("FusionShield_Blue") : gameObjectFactory.Build("FusionShield_Red");
        fusionShield.transform.SetParent(drivingSeat);
        fusionShield.transform.localPosition = Vector3.zero;
        fusionShield.transform.localRotation = Quaternion.identity;
        // Scale is multiplied, so size is relative to the prefab's own scale.
        fusionShield.transform.localScale *= _dependency.size;

        TeamColourUtility.SetRobotTeamColors(!isAlly, fusionShield, teamId, false, transparent:true);

        AlliesFusionShield shield = fusionShield.GetComponent<AlliesFusionShield>();
        // The size is also stored on AlliesFusionShield when the shield prefab carries one.
        if (shield != null)
            shield.size = _dependency.size;
		FusionShieldController fusionShieldController = fusionShield.GetComponent<FusionShieldController>();
		// The controller learns which team owns the shield, when the prefab has one.
		if (fusionShieldController != null) {
			Debug.Log ("Created fusion shield for team " + teamId);
			fusionShieldController.team = teamId;
		}
    }

    void ApplyRigidbodyTransform(int team, PreloadedMachine preloadedMachine, Vector3 position, Quaternion rotation)
    {
        // The seat's local offset is rotated and subtracted so the driving seat lands on the given
        // position. For example, position (10,0,0), identity rotation and seat offset (0,3,1) give
        // (10,-3,-1), and HEIGHT_OFFSET then moves it to (10,-5.4,-1).
        Vector3 teamBasePos = position - rotation*preloadedMachine.drivingSeat.localPosition;
        preloadedMachine.rbData[0].rigidBody.position = teamBasePos - new Vector3(0, HEIGHT_OFFSET, 0);
        preloadedMachine.rbData[0].rigidBody.rotation = rotation;
    }

    void SetBaseColour(bool myTeam, PreloadedMachine preloadedMachine, int teamId)
    {
        // The first argument is the negated flag, so a base not shown as friendly is coloured as
        // enemy.
        TeamColourUtility.SetRobotTeamColors(!myTeam, preloadedMachine.machineBoard, teamId, false, transparent:true);
    }

    void SetBeamColour(bool myTeam, Transform baseCube)
    {
        // The driving seat must carry a BaseBeamTeamSwitcher for the beam switch to happen.
        var beam = baseCube.GetComponent<Simulation.BaseBeamTeamSwitcher>();
        beam.SwitchBeam(myTeam);
    }

    static bool IsMyTeam(int team)
    {
        // Compares the local player's lobby team with the given team id.
        return LobbyClientUnity.GetMyTeam() == team;
    }
}
