/*
 * Builds and hides the two team base machines and four fusion tower machines in advance, once the
 * framework reports it is initialized. It asks the lobby service for the team base model bytes,
 * then for the tower model bytes, then starts a coroutine that builds one structure per frame.
 * Each machine is kept in one dictionary, keyed by team for bases and by TOWERS_OFFSET plus id for
 * towers. After each build it raises an event carrying a fixed fake cube count, and the counts
 * raised add up to CubeCount, so listeners can track loading progress.
 */
using CustomClasses;
using System.Collections.Generic;
using Svelto.ServiceLayer;
using Svelto.Context;
using Svelto.IoC;
using System;
using System.Collections;
using UnityEngine;

using LobbyServiceLayer;

internal class NormalModePreloader : IWaitForFrameworkInitialization
{
    const int NUM_BASES = 2;
    const int NUM_TOWERS = 4;
    /// <summary>
    /// Tower keys are offset so they cannot collide with base keys in the shared dictionary; tower
    /// 2, for example, is stored under key 4098.
    /// </summary>
    const int TOWERS_OFFSET = 4096;
    const int TOWER_FAKE_CUBE_COUNT = 180;
    const int REACT_FAKE_CUBE_COUNT = 330;
    internal int StructureCount { get { return NUM_BASES + NUM_TOWERS; } }

    [Inject(true)]
    public MachineSimulationBuilder machineSimulationBuilder { protected get; set; }
    [Inject(true)]
    public WeaponListUtility weaponListUtility { protected get; set; }
    [Inject(true)]
    public ILobbyRequestFactory lobbyServiceFactory { private get; set; }

    public event Action<int> OnTeamBasePreloaded = delegate { };
    public event Action<int> OnTowerPreloaded = delegate { };
    public event Action OnAllMachinesPreloaded = delegate { };
    Dictionary<int, PreloadedMachine> _structures = new Dictionary<int, PreloadedMachine>();

    /// <summary>
    /// Total progress units are 330 * 2 + 180 * 4 = 1380, which equals the sum of all amounts
    /// passed to OnTeamBasePreloaded and OnTowerPreloaded.
    /// </summary>
    internal int CubeCount { get { return REACT_FAKE_CUBE_COUNT * NUM_BASES + TOWER_FAKE_CUBE_COUNT * NUM_TOWERS; } }

    public PreloadedMachine GetPreloadedBase(int id)
    {
        // The dictionary indexer throws KeyNotFoundException for an id that has not been built
        // yet, so callers should wait for OnAllMachinesPreloaded.
        return _structures[id];
    }

    public PreloadedMachine GetPreloadedTower(int id)
    {
        return _structures[TOWERS_OFFSET + id];
    }

    public void OnFrameworkInitialized()
    {
        Step1_RequestTeamBaseModel();
    }

    void Step1_RequestTeamBaseModel()
    {
        IRetrieveTeamBaseModelRequest teamBaseRequest = lobbyServiceFactory.Create<IRetrieveTeamBaseModelRequest>();
        // The tower request is only created inside this answer, so the two lobby requests run one
        // after the other and never overlap.
        teamBaseRequest.SetAnswer(new ServiceAnswer<byte[]>(Step2_RequestTowerModel));
        teamBaseRequest.Execute();
    }

    void Step2_RequestTowerModel(byte[] teamBaseModel)
    {
        IRetrieveFusionTowerModelRequest towerRequest = lobbyServiceFactory.Create<IRetrieveFusionTowerModelRequest>();
        // The lambda captures teamBaseModel, so both byte arrays reach step 3 together.
        towerRequest.SetAnswer(new ServiceAnswer<byte[]>( (towerModel) => {
            Step3_PreloadAllAsync(towerModel, teamBaseModel);
        }));
        towerRequest.Execute();
    }

    void Step3_PreloadAllAsync(byte[] towerModel, byte[] teamBaseModel)
    {
        TaskRunner.Instance.Run(PreloadAllMachines(towerModel, teamBaseModel));
    }

    IEnumerator PreloadAllMachines(byte[] towerModel, byte[] teamBaseModel)
    {
        for (int team = 0; team < NUM_BASES; team++)
        {
            BuildTeamBase(team, teamBaseModel);
            OnTeamBasePreloaded.Invoke(REACT_FAKE_CUBE_COUNT);
            // Yielding after each structure spreads the building work over several frames instead
            // of doing it all in one frame.
            yield return WaitCache.WaitForEndOfFrame();
        }

        for (int id = 0; id < NUM_TOWERS; id++)
        {
            BuildTower(id, towerModel);
            OnTowerPreloaded.Invoke(TOWER_FAKE_CUBE_COUNT);
            yield return WaitCache.WaitForEndOfFrame();
        }

        OnAllMachinesPreloaded();
    }

    void BuildTeamBase(int team, byte[] teamBaseModel)
    {
        Utility.Console.Log("building base for " + team);
        PreloadedMachine preloadedBase = new PreloadedMachine();
        preloadedBase.machineModel = new MachineModel(teamBaseModel);

        BuildBaseMachine(team, preloadedBase);
        preloadedBase.machineBoard.SetActive(false);
        // Dictionary.Add throws when the key already exists, so preloading must run only once per
        // instance.
        _structures.Add(team, preloadedBase);
    }

    void BuildTower(int id, byte[] towerModel)
    {
        Utility.Console.Log("building tower " + id);
        PreloadedMachine preloadedTower = new PreloadedMachine();
        preloadedTower.machineModel = new MachineModel(towerModel);

        BuildTowerMachine(id, preloadedTower);
        preloadedTower.machineBoard.SetActive(false);
        _structures.Add(TOWERS_OFFSET + id, preloadedTower);
    }

    void BuildBaseMachine(int id, PreloadedMachine preloadedMachine)
    {
        MachineGraph baseMachine;
        machineSimulationBuilder.SetupSimulationTeamBaseMachine(
            id,
            ref preloadedMachine,
            Vector3.zero,
            Quaternion.identity,
            out baseMachine);

        // The board of the first rigidbody entry is used as the machine's root object, which is
        // then renamed and deactivated by the caller.
        preloadedMachine.machineBoard = preloadedMachine.rbData[0].board;
        preloadedMachine.machineCluster = baseMachine.cluster;

        preloadedMachine.machineBoard.name = "TeamBase_" + id;
    }

    void BuildTowerMachine(int id, PreloadedMachine preloadedMachine)
    {
        MachineGraph tower;
        machineSimulationBuilder.SetupSimulationFusionTower(id,
            ref preloadedMachine,
            out tower);

        preloadedMachine.machineBoard = preloadedMachine.rbData[0].board;
        preloadedMachine.machineCluster = tower.cluster;

        preloadedMachine.machineBoard.name = "Tower_" + id;

        Transform[] allTransforms = preloadedMachine.machineBoard.GetComponentsInChildren<Transform>();
        for (int i = 0; i < allTransforms.Length; i++)
        {
            Transform cubeOrRb = allTransforms[i];

            // Only objects on the default layer move to the fusion tower layer; children already
            // on another layer keep it.
            if (cubeOrRb.gameObject.layer == GameLayers.DEFAULT)
                cubeOrRb.gameObject.layer = GameLayers.FUSION_TOWER;
        }
    }
}
