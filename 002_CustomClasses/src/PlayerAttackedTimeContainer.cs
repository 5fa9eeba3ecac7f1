/*
 * Keeps, per player id, the network time of the last event that resets that player's last-attacked
 * time. Those events are damage to unshielded cubes, any cube destruction, a machine switch, or
 * the player's own machine spawning in. Handlers are attached in OnDependenciesInjected and
 * detached in OnFrameworkDestroyed, so the two must run as a pair on the same injected
 * dispatchers. Damage, destruction and switches also raise OnPlayerAttackedTimesChanged, while
 * spawn-in updates the dictionary without raising it. Readers such as CritHealContainer ask for
 * elapsed time, and an unknown id reads as timestamp 0.
 */
using System.Collections.Generic;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;
using static CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher;

public delegate void OnPlayerAttackedTimesChanged(int playerId, float newTimestamp);

internal class PlayerAttackedTimeContainer : IInitialize, IWaitForFrameworkDestruction
{
    public event OnPlayerAttackedTimesChanged OnPlayerAttackedTimesChanged;

    /// <summary>
    /// Maps player id to network timestamp. Entries are overwritten rather than accumulated, and
    /// are removed when the player's own machine spawns out.
    /// </summary>
    private readonly Dictionary<int, float> _timeDict = new Dictionary<int, float>();

    [Inject(runOnHeavyThread: true)]
    private MachineSpawnDispatcher _machineSpawnDispatcher { get; set; }

    [Inject(runOnHeavyThread: true)]
    private DestructionReporter _destructionReporter { get; set; }

    [Inject(runOnHeavyThread: true)]
    private PlayerTeamsContainer _playerTeamsContainer { get; set; }

    [Inject(runOnHeavyThread: true)]
    private CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher _switchDispatcher { get; set; }

    public void OnDependenciesInjected()
    {
        _machineSpawnDispatcher.onSpawnedIn += OnPlayerRegistered;
        _machineSpawnDispatcher.onSpawnedOut += OnPlayerUnRegistered;

        _destructionReporter.OnAnyPlayerCubesDamaged += OnPlayerCubesDamaged;
        _destructionReporter.OnAnyPlayerCubesDestroyed += OnPlayerCubesDestroyed;

        _switchDispatcher.onAnySwitchMachine += OnPlayerSwitchMachine;
    }

    public void OnFrameworkDestroyed()
    {
        _machineSpawnDispatcher.onSpawnedIn -= OnPlayerRegistered;
        _machineSpawnDispatcher.onSpawnedOut -= OnPlayerUnRegistered;

        _destructionReporter.OnAnyPlayerCubesDamaged -= OnPlayerCubesDamaged;
        _destructionReporter.OnAnyPlayerCubesDestroyed -= OnPlayerCubesDestroyed;

        _switchDispatcher.onAnySwitchMachine -= OnPlayerSwitchMachine;
    }

    private void OnPlayerCubesDamaged(int shooterId, int ownerId, FasterList<InstantiatedCube> damagedCubes)
    {
        // A batch that mixes shielded and unshielded cubes leaves the timestamp unchanged. An
        // empty batch skips the loop, so it still records a hit.
        foreach (var c in damagedCubes)
        {

            // If we damaged shields, ignore this
            if (c.shields > 0)
                return;
        }

        // If we get here, regular damage was done to a robot
        float time = Simulation.NetworkTime.FloatTime;
        _timeDict[ownerId] = time;

        OnPlayerAttackedTimesChanged?.Invoke(ownerId, time);
    }

    /// <summary>
    /// Destruction always refreshes the timestamp, whether or not cubes had shields and whether or
    /// not the whole machine was destroyed.
    /// </summary>
    private void OnPlayerCubesDestroyed(int shooterId, int ownerId, FasterList<InstantiatedCube> damagedCubes, bool machineDestroyed)
    {
        float time = Simulation.NetworkTime.FloatTime;
        _timeDict[ownerId] = time;
        OnPlayerAttackedTimesChanged?.Invoke(ownerId, time);
    }

    /// <summary>
    /// CH resets on robot switch
    /// </summary>
    private void OnPlayerSwitchMachine(int playerId, int machineId)
    {
        float time = Simulation.NetworkTime.FloatTime;

        _timeDict[playerId] = time;
        OnPlayerAttackedTimesChanged?.Invoke(playerId, time);
    }

    /// <summary>
    /// Spawning in starts the entry at the current time, so a fresh spawn counts as just attacked.
    /// Spawns flagged isOtherMachine are skipped, and no change event is raised.
    /// </summary>
    private void OnPlayerRegistered(SpawnInParamaters p)
    {
        if (p.isOtherMachine)
        {
            return;
        }

        _timeDict[p.playerId] = Simulation.NetworkTime.FloatTime;
    }

    /// <summary>
    /// After removal, reads for this id fall back to timestamp 0.
    /// </summary>
    private void OnPlayerUnRegistered(SpawnOutParamaters p)
    {
        if (p.isOtherMachine)
        {
            return;
        }

        if (_timeDict.TryGetValue(p.playerId, out float _))
        {
            _timeDict.Remove(p.playerId);
        }
    }

    public float GetTimePlayerWasAttackedAt(int playerId)
    {
        _timeDict.TryGetValue(playerId, out float res);
        return res;
    }

    /// <summary>
    /// A missing id leaves res at 0, so the result equals the current network time, for example 300
    /// at time 300, and reads as long unattacked.
    /// </summary>
    public float GetTimePassedSincePlayerWasAttacked(int playerId)
    {
        _timeDict.TryGetValue(playerId, out float res);
        return Simulation.NetworkTime.FloatTime - res;
    }
    
    public float GetTimeLocalPlayerWasAttackedAt()
        => GetTimePlayerWasAttackedAt(_playerTeamsContainer.localPlayerId);

    public float GetTimePassedSinceLocalPlayerWasAttacked()
        => GetTimePassedSincePlayerWasAttacked(_playerTeamsContainer.localPlayerId);
}
