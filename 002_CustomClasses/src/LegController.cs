using System;
using System.Collections.Generic;
using Framework.Tick;
using Simulation;
using Svelto.IoC;

/// <summary>
/// Keeps one leg manager per spawned machine that has legs, keyed by the combined player and
/// machine key, and ticks the managers of the live players' active machines.
/// </summary>
internal sealed class LegController : IInitialize, ITickable, IPhysicallyTickable
{
    [Inject(true)]
    public LivePlayersContainer livePlayers { private get; set; }
    [Inject(true)]
    public MachineSpawnDispatcher spawnDispatcher { private get; set; }
    [Inject(true)]
    public CameraHelper cameraHelper { private get; set; }
    [Inject(true)]
    public CustomClasses.Simulation.MachinesContainer machineContainer { private get; set; }

    Dictionary<int, LegManager> _legManagers = new Dictionary<int, LegManager>();

    public void OnDependenciesInjected()
    {
        spawnDispatcher.onSpawnedIn += OnMachineSpawned;
        spawnDispatcher.onSpawnedOut += OnMachineDespawned;
    }

    void OnMachineSpawned(SpawnInParamaters p)
    {
        if (p.preloadedMachine.machineBoard.GetComponentsInChildren<CubeLeg>().Length > 0)
            _legManagers[LookupKey.GetCombinedKeyPlayer(p.playerId, p.machineId)] = new RemoteLegManager(p.preloadedMachine.machineBoard, cameraHelper);
    }

    void OnMachineDespawned(SpawnOutParamaters p)
    {
        if (p.isPrimaryMachine)
            _legManagers.Remove(LookupKey.GetCombinedKeyPlayer(p.playerId, p.machineId));
    }

    public void Tick(float deltaTime)
    {
        TickLivePlayers(deltaTime, (manager, dt) => manager.Tick(dt));
    }

    public void PhysicsTick(float deltaTime)
    {
        TickLivePlayers(deltaTime, (manager, dt) => manager.PhysicsTick(dt));
    }

    /// <summary>
    /// Runs tick on the leg manager of each live player's active robot.
    /// </summary>
    void TickLivePlayers(float deltaTime, Action<LegManager, float> tick)
    {
        if (deltaTime <= 0f)
            return;

        foreach (int playerId in livePlayers.GetLivePlayersByTypeInt(TargetType.Player))
        {
            LegManager manager;
            if (_legManagers.TryGetValue(machineContainer.GetCombinedKeyForActiveMachinePlayerOnly(playerId), out manager))
                tick(manager, deltaTime);
        }
    }
}
