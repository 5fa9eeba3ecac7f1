/*
 * Builds every lobby player's machines once the framework has initialised. PreloadAllMachines
 * walks each player and each robot index in order, building one machine per frame and raising
 * OnEachMachinePreloaded with its cube count; after the last machine it raises
 * OnAllMachinesPreloaded. Each machine is set up through the injected simulation builder as either
 * the local player's or a remote one, hidden, and appended to a per-player list, so
 * GetPreloadedMachine's index matches the robot index. Remote machines also get a weapon raycast
 * component, plus kinematic toggling on their rigidbodies once the visibility manager has
 * kinematic data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayerIOClient;
using Simulation;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

/// <summary>
/// Main class for preloading machines before loading the game
/// </summary>
internal class MachinePreloader : IWaitForFrameworkInitialization
{
    #region Internal Properties

    [Inject(true)]
    public IServiceRequestFactory serviceFactory { protected get; set; }

    [Inject(true)]
    public MachineSimulationBuilder machineSimulationBuilder { protected get; set; }

    [Inject(true)]
    public WeaponListUtility weaponListUtility { protected get; set; }

    [Inject(true)]
    public IMonoBehaviourFactory monobehaviourFactory { protected get; set; }

    [Inject(true)]
    public VisibleOnScreenManager visibleOnScreenManager { protected get; set; }

    #endregion

    #region IWaitForFrameworkInitialization

    /// <summary>
    /// Runs the preload as a coroutine on the task runner rather than inside this call, so callers
    /// learn of completion only through the events.
    /// </summary>
    public void OnFrameworkInitialized()
    {
        TaskRunner.Instance.Run(PreloadAllMachines());
    }

    #endregion

    /// <summary>
    /// Maps a player name to that player's machines, appended in robot index order.
    /// </summary>
    private Dictionary<string, FasterList<PreloadedMachine>> _machinesPerPlayerName = new Dictionary<string, FasterList<PreloadedMachine>>();
    public event Action OnAllMachinesPreloaded = () => { };
    public event Action<int> OnEachMachinePreloaded = (cubeCount) => { };

    /// <summary>
    /// The count covers machines built so far, so it may be lower while preloading is still
    /// running.
    /// </summary>
    public int GetMachineCount(string playerName)
    {
        FasterList<PreloadedMachine> machines;
        if (_machinesPerPlayerName.TryGetValue(playerName, out machines))
        {
            return machines.Count;
        }
        else
        {
            //Fail safe, would most likely happen on the training scene
            return 1;
        }
    }

    /// <summary>
    /// Throws for an unknown player name, unlike GetMachineCount, and needs an index that has
    /// already been built.
    /// </summary>
    public PreloadedMachine GetPreloadedMachine(string playerName, int machineIndex)
    {
        return _machinesPerPlayerName[playerName][machineIndex];
    }

    private IEnumerator PreloadAllMachines()
    {
        List<LobbyServiceLayer.PlayerDataDependency> allPlayers = LobbyClientUnity.GetPlayersAsList();

        // Players and their robots are built strictly in sequence, one machine per frame.
        for (int a = 0; a < allPlayers.Count; ++a)
        {
            var playerData = allPlayers[a];

            for (int i = 0; i < playerData.robotCount; ++i)
            {
                int cubeCount;

                try
                {
                    Build(playerData, i, out cubeCount);
                    OnEachMachinePreloaded(cubeCount);
                }
                catch (Exception e)
                {
                    Utility.Console.LogError(new Exception($"FATAL !!!\nCrash while building player machine ID{i} for {playerData.playerName}", e));
                    Application.CommitSuicide(0);
                }

                // Yielding after each machine spreads the building work across frames.
                yield return WaitCache.WaitForEndOfFrame();
            }
        }

        OnAllMachinesPreloaded();
    }

    private void Build(LobbyServiceLayer.PlayerDataDependency playerData, int idx, out int cubeCount)
    {
        string playerName = playerData.playerName;

        Utility.Console.Log(string.Format("building num{0} machine from {1}", idx, playerName));
        PreloadedMachine machine = new PreloadedMachine();

        machine.machineId = idx;
        machine.machineModel = LobbyClientUnity.GetPlayerMachine(playerName, idx);

        var robotClass = RobotClass.unknown;

        // Index 0 is the player's main robot, and index n uses alternativeMachines[n - 1], so
        // index 2 reads alternativeMachines[1].
        if (idx == 0)
        {
            robotClass = playerData.robotClass;
        }
        else
        {
            robotClass = playerData.alternativeMachines[idx - 1].robotClass;
        }

        // The cube count reported to listeners is the number of entries in the machine model's
        // DTO.
        cubeCount = machine.machineModel.DTO.Count;

        BuildMachine(playerName, machine, idx, in robotClass);

        //Don't show it until 1) we really spawn it or 2) the rest of the factory is completed
        machine.machineBoard.SetActive(false);

        // Appending keeps list position equal to robot index, since each player's indexes are
        // built from 0 upward.
        if (_machinesPerPlayerName.TryGetValue(playerName, out FasterList<PreloadedMachine> playerMachines))
        {
            playerMachines.Add(machine);
        }
        else
        {
            _machinesPerPlayerName.Add(playerName, new FasterList<PreloadedMachine>() { machine });
        }
    }

    private void BuildMachine(string name, PreloadedMachine preloadedMachine, int machineIdx, in RobotClass robotClass)
    {
        MachineGraph machineGraph = null;
        RBEntity entity = null;
        // Comparing with the local player's name picks player or remote setup; both build at the
        // origin with no rotation.
        bool isPlayerMachine = name == LobbyClientUnity.PlayerName;

        if (isPlayerMachine)
        {
            machineSimulationBuilder.SetupSimulationPlayerMachine(ref preloadedMachine, Vector3.zero, Quaternion.identity,
                                                                    machineIdx, in robotClass, out machineGraph, out entity);
        }
        else
        {
            machineSimulationBuilder.SetupSimulationRemoteMachine(ref preloadedMachine, Vector3.zero, Quaternion.identity,
                                                                    machineIdx, in robotClass, out machineGraph, out entity);
        }

        // The builder's entity becomes the first rigidbody entry, which the remote branch below
        // reads as rbData[0].
        preloadedMachine.rbData.Add(entity);

        preloadedMachine.machineBoard = entity.board;
        preloadedMachine.machineCluster = machineGraph.cluster;
        preloadedMachine.weaponList = weaponListUtility.GenerateWeaponList(preloadedMachine.machineModel);

        InitialiseControlCubeOrientation(preloadedMachine.drivingSeat, preloadedMachine.allCubeTransforms);

        if (!isPlayerMachine)
        {
            preloadedMachine.weaponRaycast = AddRemoteWeaponRaycast(preloadedMachine.rbData[0].rigidBody.transform);
            // A remote machine gets a raycast on its first rigidbody's GameObject, marked as
            // already hitting something, while the local machine gets none.
            preloadedMachine.weaponRaycast.hitSomething = true;

            // Runs as a separate task so that waiting for visibility data does not hold up
            // preloading.
            TaskRunner.Instance.Run(SetupKinematicToggle(preloadedMachine.rbData));
        }
        else
        {
            preloadedMachine.weaponRaycast = null;
        }

        var renderers = preloadedMachine.machineBoard.GetComponentsInChildren<Renderer>();
        foreach (var renderer in renderers)
        {
            // Only renderers on the default layer move to the machine cube layer; other layers are
            // left as they are.
            if (renderer.gameObject.layer == GameLayers.DEFAULT)
            {
                renderer.gameObject.layer = GameLayers.MCUBES;
            }
        }
    }

    private WeaponRaycast AddRemoteWeaponRaycast(Transform machineRoot)
    {
        return machineRoot.gameObject.AddComponent<WeaponRaycast>();
    }

    private void InitialiseControlCubeOrientation(Transform drivingSeat, FasterList<Transform> allCubes)
    {
        AutomaticButtonAssignment buttonAssign = new AutomaticButtonAssignment();
        buttonAssign.PopulateCubeControls(drivingSeat, allCubes);
    }

    private IEnumerator SetupKinematicToggle(List<RBEntity> rbData)
    {
        //Setup Toggle Kinematic components on remote players' machines
        foreach (var rb in rbData)
        {
            // Each component is created through the MonoBehaviour factory by adding it to the
            // rigidbody's GameObject, and toggleRB is set to false before initialisation.
            var toggleKinematic = monobehaviourFactory.Build<ToggleKinematicForVisibility>(() =>
                                                        rb.rigidBody.gameObject.AddComponent<ToggleKinematicForVisibility>());
            toggleKinematic.toggleRB = false;

            // Polls each frame until the visibility manager has kinematic data; once it is set,
            // later entries do not wait.
            while (visibleOnScreenManager.kinematicInfo == null)
            {
                yield return null;
            }

            toggleKinematic.InitialiseKinematicVisibility(visibleOnScreenManager.kinematicInfo);
        }
    }
}
