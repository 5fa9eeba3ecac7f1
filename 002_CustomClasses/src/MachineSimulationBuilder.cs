/*
 * Builds the runtime simulation for four kinds of machine from a preloaded blueprint: the local
 * player, a remote player, a team base and a fusion tower. Each Setup method follows the same
 * path. MachineGraphBuilder instantiates cubes into a MachineGraph and a fresh MachineMap, and
 * GetInfoToSetupMachine collects the cube transforms and the pilot seat. Layers are then
 * reassigned for that kind of machine, a collider structure is created, ActivatePhysicsAt places
 * the rigid body, and MachineMesh batches the cubes before the pooled setup list is recycled.
 * Player machines are finished later, when MachineSpawnDispatcher raises onSpawnedIn and
 * FinishSettingUpMachine assigns owners and registers health; bases and towers register health
 * during setup.
 */
using Svelto.DataStructures;
using Svelto.IoC;
using System;
using System.Collections.Generic;
using UnityEngine;
using Framework.Tick;
using CustomClasses;
using CustomClasses.ReplaySystem;
using CustomClasses.Utils;
using Xft;
using Console = Utility.Console;

/// <summary>
/// Resolved through Svelto IoC. Every collaborator arrives as an injected property, and
/// OnDependenciesInjected runs once they are set.
/// </summary>
internal sealed class MachineSimulationBuilder : IInitialize
{
    /// <summary>
    /// Each [Inject(true)] property has a public setter for the container and a private getter, so
    /// only this class reads the service.
    /// </summary>
    [Inject(true)] public ISimulationCubeFactory simCubeFactory { private get; set; }
    [Inject(true)] public ICubeCatalog cubeTypeInventory { private get; set; }
    [Inject(true)] public IMonoBehaviourFactory monoBehaviourFactory { private get; set; }
    [Inject(true)] public IReplayPlayer replayPlayer { private get; set; }
    [Inject(true)] public ITicker ticker { private get; set; }  
    [Inject(true)] public PlayerMachineBuiltListener playerMachineBuilt { private get; set; }
    [Inject(true)] public MachineSpawnDispatcher machineSpawnDispatcher { private get; set; }
    [Inject(true)] public Simulation.WeaponFireManagerFactory weaponFireManagerFactory { private get; set; }
    [Inject(true)] public CubeRatingData cubeRating { private get; set; }
    [Inject(true)] public RobotHealthStatus robotHealth { private get; set; }
    [Inject(true)] public RobotHealthStatusContainer robotHealthStatusContainer { private get; set; }
    [Inject(true)] public LobbyGameStartPresenter lobbyGameStart { private get; set; }
    [Inject(true)] public GroundHeightManager groundHeight { private get; set; }

    /// <summary>
    /// Subscribes only after injection, because machineSpawnDispatcher is unset before then. Every
    /// spawn event then goes through OnSpawnedIn to FinishSettingUpMachine.
    /// </summary>
    public void OnDependenciesInjected()
    {
        machineSpawnDispatcher.onSpawnedIn += OnSpawnedIn;
    }

    /// <summary>
    /// The preloadedMachine carried by the spawn data must already have been through one of the
    /// Setup methods, because FinishSettingUpMachine reads its machineMap and allCubes.
    /// </summary>
    public void OnSpawnedIn(SpawnInParamaters data)
    {
        FinishSettingUpMachine(data.playerId, data.machineId, data.preloadedMachine);
    }

    /// <summary>
    /// Builds the local player's machine and hands back its graph and rigid-body entity. The
    /// stopwatches only time each stage, but the stage order matters. Cube transforms are gathered
    /// before layers are switched and before physics uses them. Physics is activated before the
    /// weapon managers, flags, renderers and widgets are looked up under its root. The pooled setup
    /// list is returned only after BatchCubes has used it.
    /// </summary>
    public void SetupSimulationPlayerMachine(ref PreloadedMachine preloadedMachine, Vector3 spawnPosition, Quaternion spawnRotation, int machineIdx,
        in RobotClass robotClass, out MachineGraph machineGraph, out RBEntity rbEntity)
    {
        Console.Log($"[SetupSimulationPlayerMachine] Started on machine index {machineIdx}, {robotClass}");
        StopwatchUtil totalTime = StopwatchUtil.StartMeasuring($"TOTAL TIME FOR {machineIdx}");

        StopwatchUtil stopWatch = StopwatchUtil.StartMeasuring($"Build MachineGraph {machineIdx}");
        MachineGraphBuilder mgBuilder = new MachineGraphBuilder(simCubeFactory, cubeTypeInventory, cubeRating, _cachedCubeTypeGameObjectDict, replayPlayer);
        MachineMap machineMap = new MachineMap();
        // Fills machineMap with the instantiated cubes by grid position and may set hasMegaseat
        // through the ref. The final argument is true here and false on the remote path.
        machineGraph = mgBuilder.BuildMachineGraphWithGridLocation(preloadedMachine.machineModel.DTO, machineMap, ref preloadedMachine.hasMegaseat, TargetType.Player, true);
        machineGraph.cluster.SetMachineId(machineIdx, false);
        stopWatch.EndMeasuring(true);

        // Stored on preloadedMachine so FinishSettingUpMachine can later find each cube's
        // transform by grid position.
        preloadedMachine.machineMap = machineMap;
        preloadedMachine.allCubes = new FasterList<InstantiatedCube>(machineGraph.GetAllCubes());
        preloadedMachine.allCubeTransforms = new FasterList<Transform>(preloadedMachine.allCubes.Count);
        // Pooled list sized to the cube count. It is needed only until BatchCubes and is handed
        // back to FasterListPool before the method returns.
        FasterList<SettingUpCube> allCubesToSetup = FasterListPool.BuildOrGetList<SettingUpCube>(preloadedMachine.allCubes.Count);

        stopWatch = StopwatchUtil.StartMeasuring($"GetInfoToSetupMachine {machineIdx}");
        //The machine graph has Transforms stored so we must use the machine map to get the Transforms because as of Sept 2021 and using blueprint B-420 MachineGraph is far too slow.
        // I'm fairly certain the BFS being used is making it extremely slow. Should you use MachineGraph, make sure to test with all cubes available.

        GetInfoToSetupMachine(machineMap, preloadedMachine.allCubes, preloadedMachine.allCubeTransforms, allCubesToSetup, out preloadedMachine.drivingSeat, out InstantiatedCube drivingSeatInstance);
        stopWatch.EndMeasuring(true);

        stopWatch = StopwatchUtil.StartMeasuring($"PlayerRobotPartBuilt {machineIdx}");
        // Receives the pilot seat found above. If the blueprint has no pilot seat, both seat
        // arguments are null.
        playerMachineBuilt.PlayerRobotPartBuilt(preloadedMachine.machineMap, preloadedMachine.machineInfo, preloadedMachine.drivingSeat, drivingSeatInstance, preloadedMachine.allCubes, preloadedMachine.hasMegaseat);
        stopWatch.EndMeasuring(true);

        SwitchLocalLayers(preloadedMachine.allCubeTransforms);
        stopWatch = StopwatchUtil.StartMeasuring($"Create Collider Structure {machineIdx}");
        //Use this to create the clone GameObject so that we don't have to do anything in the loop when we're adding the colliders. This saves roughly 15-20 ms
        Transform allColliders = machineGraph.cluster.CreateGameObjectStructure(GameLayers.LOCAL_PLAYER_COLLIDERS, Simulation.PhysicsActivatorRunner.GetTolerance(true, TargetType.Player));
        stopWatch.EndMeasuring(true);

        stopWatch = StopwatchUtil.StartMeasuring($"ActivatePhysics {machineIdx}");
        // The returned entity's Rigidbody GameObject becomes machineRoot. Weapon managers, flags,
        // renderers and widgets are all found under it.
        rbEntity = ActivatePhysicsAt(preloadedMachine, preloadedMachine.allCubeTransforms, preloadedMachine.allCubes, allColliders, spawnPosition, spawnRotation, preloadedMachine.machineMap, TargetType.Player);
        GameObject machineRoot = rbEntity.rigidBody.gameObject;
        stopWatch.EndMeasuring(true);
        
        SetupPlayerClasses(preloadedMachine, machineRoot, robotClass);
        // Gravity and non-kinematic physics are switched on here only if the lobby GUI has already
        // closed; otherwise they wait for its close event.
        SetKinematic(machineRoot);

        stopWatch = StopwatchUtil.StartMeasuring($"BatchCubes {machineIdx}");
        MachineMesh.BatchCubes(preloadedMachine.drivingSeat, allCubesToSetup, preloadedMachine.drivingSeat, TargetType.Player);
        stopWatch.EndMeasuring(true);
        
        stopWatch = StopwatchUtil.StartMeasuring($"PlayerRobotBuilt {machineIdx}");
        // The bool argument is true only for machine index 0.
        playerMachineBuilt.PlayerRobotBuilt(preloadedMachine.allCubeTransforms, rbEntity, preloadedMachine.machineInfo, machineIdx == 0, machineIdx);
        stopWatch.EndMeasuring(true);

        stopWatch = StopwatchUtil.StartMeasuring($"UpdatePlayerFlags {machineIdx}");
        UpdatePlayerFlags(machineRoot, true);
        stopWatch.EndMeasuring(true);

        stopWatch = StopwatchUtil.StartMeasuring($"Setup allRenderers and allWidgets {machineIdx}");
        preloadedMachine.allRenderers = machineRoot.GetComponentsInChildren<Renderer>();
        preloadedMachine.allWidgets = machineRoot.GetComponentsInChildren<UIWidget>();
        stopWatch.EndMeasuring(true);

        // Adds a small trigger box on the LOCAL_PLAYER_TRIGGER_SOURCE layer, parented to the pilot
        // seat and raised 0.25 units along the seat's local up axis. A BoxCollider added to an
        // empty GameObject has unit size, so the 0.02 scale makes it 0.02 units across in
        // seat-local terms.
        GameObject obj = new GameObject("TriggerCollider");
        BoxCollider collider = obj.gameObject.AddComponent<BoxCollider>();
        collider.gameObject.layer = GameLayers.LOCAL_PLAYER_TRIGGER_SOURCE;
        obj.transform.SetParent(preloadedMachine.drivingSeat);
        obj.transform.localScale = Vector3.one * .02f;
        obj.transform.localPosition = Vector3.up * .25f;

        // Returns the pooled list after BatchCubes has consumed it; it must not be touched after
        // this.
        FasterListPool.Recycle(allCubesToSetup, true);

        totalTime.EndMeasuring(true);
        Console.Log($"[SetupSimulationPlayerMachine] Finished on machine index {machineIdx}.");
    }
    
    /// <summary>
    /// Tunes every XWeaponTrail (the flags) under go. A DiminishingReturnsScalar built from the 12
    /// and 48 limits yields a factor from the flag count. Each trail's MaxFrame becomes
    /// round(MaxFrame × LOD × factor × BattleMaxFPS / 60). For example, MaxFrame 20, a local
    /// machine (LOD 1), factor 1 and BattleMaxFPS 120 give 40, and Low quality then makes it
    /// round(32) = 32 with granularity 45.
    /// </summary>
    void UpdatePlayerFlags(GameObject go, bool isLocal)
    {
        try
        {
            const int MAX_FLAGS_ON_ROBOT_SOFT_LIMIT = 12; //below roughly this amount we don't feel the return so don't reduce performance
            const int MAX_FLAGS_ON_ROBOT_HARD_LIMIT = 48; //around this amount we bottom out

            DiminishingReturnsScalar diminishingReturnsScalar =
                new DiminishingReturnsScalar(MAX_FLAGS_ON_ROBOT_SOFT_LIMIT, MAX_FLAGS_ON_ROBOT_HARD_LIMIT, 1f);

            //Check for enemy flags
            XWeaponTrail[] flags = go.GetComponentsInChildren<XWeaponTrail>();
            //If we are local then we haven't yet taken the player object
            if(isLocal)
            {
                diminishingReturnsScalar.numValidItems += 6; //It's 6 because the player flags aren't included in the 0-1 diminishing returns input.
                diminishingReturnsScalar.numItemsMinScale += 6;
            }
            // The scale is calculated even when there are no flags; the early return comes after
            // it.
            diminishingReturnsScalar.CalculateDiminishingReturnsScale(flags.Length);

            Console.Log($"Flags on robot: {flags.Length}");
            if (flags.Length == 0)
                return;

            // Remote machines get 0.8 of the trail length; the local machine keeps the full
            // length.
            float flagLOD = 1f;
            if (!isLocal)
                flagLOD = 0.8f; //Playing with LOD of enemy Flags.
            
            //Update player flags based on enemy flags
            int numFlags = flags.Length;
            // The loop index also staggers updates, with updateIntervalOffset = i / numFlags /
            // Fps. With 4 flags at Fps 120 the offsets are 0, 1/480, 2/480 and 3/480, spread
            // evenly across one trail frame interval.
            for (int i = 0; i < numFlags; i++)
            {
                XWeaponTrail weaponTrail = flags[i];
                // The trail's current MaxFrame is the input, so running this again on the same
                // machine would scale it a second time.
                int resultMaxFrame = Mathf.RoundToInt(weaponTrail.MaxFrame * flagLOD * diminishingReturnsScalar.diminishingReturnsValue * (Config.Current.Graphics.BattleMaxFPS / 60f));

                // Fps is BattleMaxFPS scaled by the same factor. It is set before the offset
                // below, which divides by it.
                weaponTrail.Fps = Config.Current.Graphics.BattleMaxFPS * diminishingReturnsScalar.diminishingReturnsValue;
                weaponTrail.MaxFrame = resultMaxFrame;

                // Quality levels other than Low, Medium and High leave MaxFrame and Granularity as
                // computed above.
                switch (QualitySettingsUtility.qualityLevel)
                {
                    case QualityLevel.Low:
                        weaponTrail.MaxFrame = Mathf.RoundToInt(weaponTrail.MaxFrame * .8f);
                        weaponTrail.Granularity = 45;
                        break;
                    case QualityLevel.Medium:
                        weaponTrail.MaxFrame = Mathf.RoundToInt(weaponTrail.MaxFrame * .9f);
                        weaponTrail.Granularity = 50;
                        break;
                    case QualityLevel.High:
                        weaponTrail.MaxFrame = Mathf.RoundToInt(weaponTrail.MaxFrame * .95f);
                        weaponTrail.Granularity = 55;
                        break;
                }

                //Spread out the updates
                weaponTrail.updateIntervalOffset = (float)i / numFlags * 1f / weaponTrail.Fps;

            }
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed, so a failing flag does not stop the rest of the
            // machine setup.
            Console.LogError(e);
        }
        
    }

    /// <summary>
    /// Creates the local player's weapon managers; the remote path uses CreateEnemyWeaponManagers
    /// instead.
    /// </summary>
    void SetupPlayerClasses(PreloadedMachine preloadedMachine, GameObject machineRoot, in RobotClass robotClass)
    {
        MachineActivationUtility.CreatePlayerWeaponManagers(weaponFireManagerFactory, monoBehaviourFactory, preloadedMachine, machineRoot, robotClass);

    }

    /// <summary>
    /// Makes two passes per cube, each covering the cube's own transform and all its descendants.
    /// The first moves only objects on MCUBES to LOCAL_PLAYER_CUBES. The second moves every object
    /// holding a Collider to LOCAL_PLAYER_COLLIDERS, whatever its layer. Because the collider pass
    /// runs second, a collider object that started on MCUBES ends on LOCAL_PLAYER_COLLIDERS.
    /// </summary>
    void SwitchLocalLayers(FasterList<Transform> allCubes)
    {
        // Switch all cube layers from world layer to local layer, to avoid collisions with DriveTrains
        foreach (Transform tCube in allCubes)
        {
            Transform[] allTransformsInCube = tCube.GetComponentsInChildren<Transform>();

            foreach (Transform trans in allTransformsInCube)
            {
                if (trans.gameObject.layer == GameLayers.MCUBES)
                {
                    trans.gameObject.layer = GameLayers.LOCAL_PLAYER_CUBES;
                }
            }

            // Switch all LOCAL_PLAYER_COLLIDERS to have their own layer, for inter-collision
            Collider[] allCollidersInCube = tCube.GetComponentsInChildren<Collider>();
            foreach (Collider col in allCollidersInCube)
            {
                col.gameObject.layer = GameLayers.LOCAL_PLAYER_COLLIDERS;
            }
        }
    }

    /// <summary>
    /// Turns kinematic off and gravity on for machineRoot's Rigidbody. While the initial lobby GUI
    /// is still open, this is deferred to its OnInitialLobbyGuiClose event. If the root has no
    /// Rigidbody, nothing happens.
    /// </summary>
    void SetKinematic(GameObject machineRoot)
    {
        Rigidbody rb = machineRoot.GetComponent<Rigidbody>();
        if (rb != null)
        {
            if (!lobbyGameStart.hasBeenClosed)
            {
                // The handler captures this machine's rb, so each machine built before the close
                // registers a handler of its own.
                lobbyGameStart.OnInitialLobbyGuiClose += () =>
                {
                    rb.isKinematic = false;
                    rb.useGravity = true;
                };
            }
            else
            {
                rb.isKinematic = false;
                rb.useGravity = true;
            }
        }
    }

    /// <summary>
    /// Builds a remote player's machine along the same path as the local one, with these
    /// differences. Only colliders change layer, to MCOLLIDERS. Remote track, ski, speedometer and
    /// altimeter managers are created, and enemy weapon managers replace player ones. Centre of
    /// mass is set through SetMachineCOMValues, renderers and widgets are read from rbEntity.board,
    /// and flags get the remote LOD. Physics is not deferred to the lobby close.
    /// </summary>
    public void SetupSimulationRemoteMachine(ref PreloadedMachine preloadedMachine, Vector3 spawnPosition, Quaternion spawnRotation, int machineIdx, in RobotClass robotClass,
        out MachineGraph machineGraph, out RBEntity rbEntity)
    {
        // BuildMachine
        MachineGraphBuilder mgBuilder = new MachineGraphBuilder(simCubeFactory, cubeTypeInventory, cubeRating, _cachedCubeTypeGameObjectDict, replayPlayer);
        preloadedMachine.machineMap = new MachineMap();
        machineGraph = mgBuilder.BuildMachineGraphWithGridLocation(preloadedMachine.machineModel.DTO, preloadedMachine.machineMap, ref preloadedMachine.hasMegaseat, TargetType.Player, false);
        machineGraph.cluster.SetMachineId(machineIdx, true);

        preloadedMachine.allCubes = new FasterList<InstantiatedCube>(machineGraph.GetAllCubes());
        preloadedMachine.allCubeTransforms = new FasterList<Transform>(preloadedMachine.allCubes.Count);
        FasterList<SettingUpCube> allCubesToSetup = FasterListPool.BuildOrGetList<SettingUpCube>(preloadedMachine.allCubes.Count);

        //The machine graph has Transforms stored so we must use the machine map to get the Transforms because as of Sept 2021 and using blueprint B-420 MachineGraph is far too slow.
        // I'm fairly certain the BFS being used is making it extremely slow. Should you use MachineGraph, make sure to test with all cubes available.
        GetInfoToSetupMachine(preloadedMachine.machineMap, preloadedMachine.allCubes, preloadedMachine.allCubeTransforms, allCubesToSetup, out preloadedMachine.drivingSeat, out InstantiatedCube drivingSeatInstance);
        playerMachineBuilt.PlayerRobotPartBuilt(preloadedMachine.machineMap, preloadedMachine.machineInfo, preloadedMachine.drivingSeat, drivingSeatInstance, preloadedMachine.allCubes, preloadedMachine.hasMegaseat);

        SwitchRemoteLayers(preloadedMachine.allCubeTransforms);

        //Use this to create the clone GameObject so that we don't have to do anything in the loop when we're adding the colliders. This saves roughly 15-20 ms
        Transform allColliders = machineGraph.cluster.CreateGameObjectStructure(GameLayers.MCOLLIDERS, Simulation.PhysicsActivatorRunner.GetTolerance(false, TargetType.Player));

        rbEntity = ActivatePhysicsAt(preloadedMachine, preloadedMachine.allCubeTransforms, preloadedMachine.allCubes, allColliders, spawnPosition, spawnRotation, preloadedMachine.machineMap, TargetType.Player);

        // Must follow ActivatePhysicsAt, because each remote manager is initialised from the new
        // Rigidbody.
        SetupRemotePlayerClasses(rbEntity.rigidBody);
        MachineActivationUtility.CreateEnemyWeaponManagers(weaponFireManagerFactory, monoBehaviourFactory, preloadedMachine, rbEntity.rigidBody.gameObject, robotClass);

        MachineMesh.BatchCubes(preloadedMachine.drivingSeat, allCubesToSetup, preloadedMachine.drivingSeat, TargetType.Player);
        playerMachineBuilt.SetMachineCOMValues(rbEntity.rigidBody, preloadedMachine.machineInfo);

        preloadedMachine.allRenderers = rbEntity.board.GetComponentsInChildren<Renderer>();
        preloadedMachine.allWidgets = rbEntity.board.GetComponentsInChildren<UIWidget>();

        GameObject machineRoot = rbEntity.rigidBody.gameObject;

        UpdatePlayerFlags(machineRoot, false);

        WorldSwitching.GetGameState();

        FasterListPool.Recycle(allCubesToSetup, true);
    }

    /// <summary>
    /// Builds a static team base. It passes null as the replay player and keeps the pilot seat cube
    /// on its original layers. Its RBEntity is stored in rbData, and health is registered at once
    /// under teamId with machine id 0 instead of waiting for a spawn event.
    /// </summary>
    public void SetupSimulationTeamBaseMachine(int teamId, ref PreloadedMachine preloadedMachine, Vector3 spawnPosition, Quaternion spawnRotation, out MachineGraph machineGraph)
    {
        MachineGraphBuilder mgBuilder = new MachineGraphBuilder(simCubeFactory, cubeTypeInventory, cubeRating, _cachedCubeTypeGameObjectDict, null);
        preloadedMachine.machineMap = new MachineMap();
        machineGraph = mgBuilder.BuildMachineGraphWithGridLocation(preloadedMachine.machineModel.DTO, preloadedMachine.machineMap, ref preloadedMachine.hasMegaseat, TargetType.TeamBase, false);

        preloadedMachine.allCubes = new FasterList<InstantiatedCube>(machineGraph.GetAllCubes());
        preloadedMachine.allCubeTransforms = new FasterList<Transform>(preloadedMachine.allCubes.Count);
        FasterList<SettingUpCube> allCubesToSetup = FasterListPool.BuildOrGetList<SettingUpCube>(preloadedMachine.allCubes.Count);

        //The machine graph has Transforms stored so we must use the machine map to get the Transforms because as of Sept 2021 and using blueprint B-420 MachineGraph is far too slow.
        // I'm fairly certain the BFS being used is making it extremely slow. Should you use MachineGraph, make sure to test with all cubes available.
        GetInfoToSetupMachine(preloadedMachine.machineMap, preloadedMachine.allCubes, preloadedMachine.allCubeTransforms, allCubesToSetup, out preloadedMachine.drivingSeat, out InstantiatedCube drivingSeatInstance);
        playerMachineBuilt.PlayerRobotPartBuilt(preloadedMachine.machineMap, preloadedMachine.machineInfo, preloadedMachine.drivingSeat, drivingSeatInstance, preloadedMachine.allCubes, preloadedMachine.hasMegaseat);

        SwitchTeamBaseLayers(preloadedMachine.allCubeTransforms, preloadedMachine.drivingSeat);

        //Use this to create the clone GameObject so that we don't have to do anything in the loop when we're adding the colliders. This saves roughly 15-20 ms
        Transform allColliders = machineGraph.cluster.CreateGameObjectStructure(GameLayers.TEAM_BASE, Simulation.PhysicsActivatorRunner.GetTolerance(false, TargetType.TeamBase));

        RBEntity rbEntity = ActivatePhysicsAt(preloadedMachine, preloadedMachine.allCubeTransforms, preloadedMachine.allCubes, allColliders, spawnPosition, spawnRotation, preloadedMachine.machineMap, TargetType.TeamBase);
        // The entity is kept in preloadedMachine.rbData, while the player paths hand it back
        // through an out parameter instead.
        preloadedMachine.rbData.Add(rbEntity);
        
        MachineMesh.BatchCubes(preloadedMachine.drivingSeat, allCubesToSetup, preloadedMachine.drivingSeat, TargetType.TeamBase);

        robotHealth.AddNewRobot(teamId, 0, TargetType.TeamBase, preloadedMachine.allCubes, robotHealthStatusContainer);
        preloadedMachine.setRigidbodyValues(false, true);

        FasterListPool.Recycle(allCubesToSetup, true);
    }

    /// <summary>
    /// Builds a fusion tower the way a team base is built, but at the world origin with identity
    /// rotation. PlayerRobotPartBuilt is not called and the pilot seat instance is discarded.
    /// Health is registered immediately under id with machine id 0.
    /// </summary>
    public void SetupSimulationFusionTower(int id, ref PreloadedMachine preloadedMachine, out MachineGraph machineGraph)
    {
        MachineGraphBuilder mgBuilder = new MachineGraphBuilder(simCubeFactory, cubeTypeInventory, cubeRating, _cachedCubeTypeGameObjectDict, null);
        MachineMap machineMap = new MachineMap();
        preloadedMachine.machineMap = machineMap;
        machineGraph = mgBuilder.BuildMachineGraphWithGridLocation(preloadedMachine.machineModel.DTO, machineMap, ref preloadedMachine.hasMegaseat, TargetType.FusionTower, false);

        preloadedMachine.allCubes = new FasterList<InstantiatedCube>(machineGraph.GetAllCubes());
        preloadedMachine.allCubeTransforms = new FasterList<Transform>(preloadedMachine.allCubes.Count);
        FasterList<SettingUpCube> allCubesToSetup = FasterListPool.BuildOrGetList<SettingUpCube>(preloadedMachine.allCubes.Count);

        //The machine graph has Transforms stored so we must use the machine map to get the Transforms because as of Sept 2021 and using blueprint B-420 MachineGraph is far too slow.
        // I'm fairly certain the BFS being used is making it extremely slow. Should you use MachineGraph, make sure to test with all cubes available.
        GetInfoToSetupMachine(machineMap, preloadedMachine.allCubes, preloadedMachine.allCubeTransforms, allCubesToSetup, out preloadedMachine.drivingSeat, out _);
        SwitchFusionTowerLayers(preloadedMachine.allCubeTransforms, preloadedMachine.drivingSeat);

        //Use this to create the clone GameObject so that we don't have to do anything in the loop when we're adding the colliders. This saves roughly 15-20 ms
        Transform allColliders = machineGraph.cluster.CreateGameObjectStructure(GameLayers.FUSION_TOWER, Simulation.PhysicsActivatorRunner.GetTolerance(false, TargetType.FusionTower));

        RBEntity rbEntity = ActivatePhysicsAt(preloadedMachine, preloadedMachine.allCubeTransforms, preloadedMachine.allCubes, allColliders, Vector3.zero, Quaternion.identity, preloadedMachine.machineMap, TargetType.FusionTower);
        preloadedMachine.rbData.Add(rbEntity);

        MachineMesh.BatchCubes(preloadedMachine.drivingSeat, allCubesToSetup, preloadedMachine.drivingSeat, TargetType.FusionTower);

        robotHealth.AddNewRobot(id, 0, TargetType.FusionTower, preloadedMachine.allCubes, robotHealthStatusContainer);
        preloadedMachine.setRigidbodyValues(false, true);

        FasterListPool.Recycle(allCubesToSetup, true);
    }

    /// <summary>
    /// Every collider object on a remote machine moves to MCOLLIDERS; the cubes' other objects keep
    /// the layers they were built with.
    /// </summary>
    void SwitchRemoteLayers(FasterList<Transform> allCubes)
    {
        foreach (Transform tCube in allCubes)
        {
            Collider[] allCollidersInCube = tCube.GetComponentsInChildren<Collider>();
            foreach (Collider col in allCollidersInCube)
            {
                col.gameObject.layer = GameLayers.MCOLLIDERS;
            }
        }
    }
    /// <summary>
    /// Uses the same two passes as SwitchLocalLayers, but both target TEAM_BASE and the pilot seat
    /// cube is skipped entirely, so its objects keep their layers. When drivingSeat is null, no
    /// cube is skipped.
    /// </summary>
    void SwitchTeamBaseLayers(FasterList<Transform> allCubes, Transform drivingSeat)
    {
        for (int i = 0; i < allCubes.Count; i++)
        {
            Transform tCube = allCubes[i];
            if (tCube != drivingSeat)
            {
                Transform[] allTransformsInCube = tCube.GetComponentsInChildren<Transform>();

                foreach (Transform trans in allTransformsInCube)
                {
                    if (trans.gameObject.layer == GameLayers.MCUBES)
                    {
                        trans.gameObject.layer = GameLayers.TEAM_BASE;
                    }
                }

                Collider[] allCollidersInCube = tCube.GetComponentsInChildren<Collider>();
                foreach (Collider col in allCollidersInCube)
                {                    
                    col.gameObject.layer = GameLayers.TEAM_BASE;
                }
            }
        }
    }

    /// <summary>
    /// Fusion-tower counterpart of SwitchTeamBaseLayers: FUSION_TOWER is used for both passes and
    /// the pilot seat cube is skipped the same way.
    /// </summary>
    void SwitchFusionTowerLayers(FasterList<Transform> allCubes, Transform drivingSeat)
    {
        for (int i = 0; i < allCubes.Count; i++)
        {
            Transform tCube = allCubes[i];
            if (tCube != drivingSeat)
            {
                Transform[] allTransformsInCube = tCube.GetComponentsInChildren<Transform>();

                foreach (Transform trans in allTransformsInCube)
                {
                    if (trans.gameObject.layer == GameLayers.MCUBES)
                    {
                        trans.gameObject.layer = GameLayers.FUSION_TOWER;
                    }
                }

                Collider[] allCollidersInCube = tCube.GetComponentsInChildren<Collider>();
                foreach (Collider col in allCollidersInCube)
                {
                    col.gameObject.layer = GameLayers.FUSION_TOWER;
                }
            }
        }
    }

    /// <summary>
    /// Walks allCubes from last to first, so allCubeTransforms and allCubesToSetup come out in
    /// reverse order of allCubes. Each transform is read from machineMap by the cube's grid
    /// position. When several cubes are pilot seats, the one reached last (the lowest index) wins;
    /// with none, both outs stay null. Entries are only appended, so the output lists are expected
    /// to start empty.
    /// </summary>
    void GetInfoToSetupMachine(IMachineMap machineMap, FasterList<InstantiatedCube> allCubes, FasterList<Transform> allCubeTransforms, FasterList<SettingUpCube> allCubesToSetup,
        out Transform drivingSeat, out InstantiatedCube drivingSeatInstance)
    {
        InstantiatedCube iteratedCube = null;
        drivingSeat = null;
        drivingSeatInstance = null;
        try
        {
            //Apparently this takes quite a bit of time if runnning in the debug Mode, I don't think it is that much slower in release, even slower given that enemies might use different classes.
            for (int i = allCubes.Count - 1; i >= 0; i--)
            {
                iteratedCube = allCubes[i];
                Transform newCube = machineMap.GetCubeAt(iteratedCube.gridPos).transform;
                allCubesToSetup.Add(new SettingUpCube(newCube, iteratedCube));

                allCubeTransforms.Add(newCube);

                if (cubeRating.IsPilotSeat(iteratedCube.persistentCubeData.cubeType))
                {
                    drivingSeat = newCube;
                    drivingSeatInstance = iteratedCube;
                }
                // Cleared after each completed cube, so the catch can tell whether the failure
                // happened while a fetched cube was being processed.
                iteratedCube = null;
            }
        }
        catch (Exception exeption)
        {
            // A null iteratedCube means the failure came while fetching the entry, or the entry
            // itself was null. Otherwise the message names the cube type, grid position and grid
            // size. Both branches keep the original exception as the inner one.
            if (iteratedCube == null)
                throw new NullReferenceException($"Crash in GetInfoToSetupMachine. iteratedCube was null.", exeption);
            else
                throw new Exception($"Crash in GetInfoToSetupMachine while iterating through {iteratedCube.CubeType} at {iteratedCube.gridPos}. machineMap grid size: {machineMap.GridSize()}.", exeption);
        }
       
    }

    /// <summary>
    /// Runs on each spawn. It gives the player and machine ids to every IAssignOwner MonoBehaviour
    /// under every cube, and to fireTiming when present. It then registers the machine's health as
    /// TargetType.Player and sets its rigid-body values.
    /// </summary>
    void FinishSettingUpMachine(int playerId, int machineId, PreloadedMachine preloadedMachine)
    {
        for (int i = preloadedMachine.allCubes.Count - 1; i >= 0; i--)
        {
            InstantiatedCube iteratedCube = preloadedMachine.allCubes[i];
            Transform cubeTransform = preloadedMachine.machineMap.GetCubeAt(iteratedCube.gridPos).transform;

            // GetComponentsInChildren includes the cube's own GameObject, so owners on the cube
            // root are set as well.
            MonoBehaviour[] mbs = cubeTransform.GetComponentsInChildren<MonoBehaviour>();

            foreach (MonoBehaviour mb in mbs)
            {
                if (mb is IAssignOwner assignOwner)
                {
                    assignOwner.SetOwner(playerId, machineId);
                }
            }
        }
        if (preloadedMachine.fireTiming != null)
        {
            preloadedMachine.fireTiming.SetOwner(playerId, machineId);
        }

        this.robotHealth.AddNewRobot(playerId, machineId, TargetType.Player, preloadedMachine.allCubes, robotHealthStatusContainer);
        preloadedMachine.setRigidbodyValues(false, true);
    }

    /// <summary>
    /// Turns the blueprint's centre into an offset from the spawn point. Only y changes, dropping
    /// by half of MachineSize, while x and z stay as they are. For example, MachineCenter (2, 3,
    /// 4), MachineSize 4 and spawn (10, 0, 10) give center (2, 1, 4) and machineCenter (8, -1, 6).
    /// </summary>
    RBEntity ActivatePhysicsAt(PreloadedMachine preloadedMachine, FasterList<Transform> allCubeTransforms, FasterList<InstantiatedCube> allCubes, Transform allColliders, Vector3 spawnPosition, Quaternion spawnRotation, IMachineMap machineMap, TargetType targetType)
    {
        Vector3 center = preloadedMachine.machineInfo.MachineCenter;
        //Removes extra length off center so grid can be properly centered on robot. Places calculations below transform.position.
        center.y = (center - (Vector3.one * preloadedMachine.machineInfo.MachineSize * .5f)).y;
        Vector3 machineCenter = spawnPosition - center;
        return MachineActivationUtility.RunPhysicsActivation(preloadedMachine, allCubeTransforms, allCubes, allColliders, machineCenter, spawnPosition, spawnRotation, monoBehaviourFactory, machineMap, targetType);
    }

    /// <summary>
    /// Creates the remote-side managers for tracks, skis, speedometer and altimeter, each
    /// initialised from machineRoot and driven by the shared ticker. The altimeter gets the ground
    /// height read once, at setup time.
    /// </summary>
    void SetupRemotePlayerClasses(Rigidbody machineRoot)
    {
        TankTrackRemoteManager remoteTread = new TankTrackRemoteManager();
        remoteTread.InitialiseMachineTankTracks(machineRoot, ticker);

        Simulation.SkiRemoteManager remoteSkis = new Simulation.SkiRemoteManager();
        remoteSkis.InitialiseMachineSkis(machineRoot, ticker);

        SpeedometerManagerRemote speedometerManagerRemote = new SpeedometerManagerRemote();
        speedometerManagerRemote.Initialise(machineRoot, ticker);

        AltimeterManagerRemote altimeterManagerRemote = new AltimeterManagerRemote();
        altimeterManagerRemote.Initialise(machineRoot, groundHeight.GetGroundHeight(), ticker);
    }

    /// <summary>
    /// Shared by every MachineGraphBuilder this instance creates, so entries stored during one
    /// build stay available to later builds for as long as this builder exists.
    /// </summary>
    private Dictionary<CubeTypeID, GameObject> _cachedCubeTypeGameObjectDict = new Dictionary<CubeTypeID, GameObject>();
}
