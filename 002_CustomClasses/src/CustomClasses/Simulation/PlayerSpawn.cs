/*
 * Provides simulation services for spawning and machine tracking. SpawnPointManagerRandom keeps
 * spawn points per group and picks a random one, trying not to repeat the previous pick.
 * MachinesContainer records each player's active machine, the machines each player has activated
 * and each player's machine count, and builds lookup keys from the active machine.
 * GameObjectPoolsSim owns two named projectile pools and forwards framework destruction to them.
 * The obsolete respawn command opens the garage for the local player and requests a respawn once a
 * matching machine switch arrives, removing its handlers first.
 */
using System;
using System.Collections.Generic;
using Simulation;
using Svelto.Command;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.Simulation
{
    internal sealed class SpawnPointManagerRandom : ISpawnPointManager
    {
        /// <summary>
        /// Points accumulate across calls, so adding to an existing group id appends rather than
        /// replaces.
        /// </summary>
        private Dictionary<int, List<SpawningPoint>> _spawnPointGroupMap = new();
        /// <summary>
        /// A single value is shared by all groups, so the repeat check compares against the last
        /// pick in any group.
        /// </summary>
        private int _lastRandomIdx;

        [Inject(true)] public NetworkMachineManager machineManager { private get; set; }

        public void AddSpawningPointList(int groupId, SpawningPoint[] spawnPoints)
        {
            if (!_spawnPointGroupMap.TryGetValue(groupId, out var list))
            {
                list = new();
                _spawnPointGroupMap[groupId] = list;
            }

            list.AddRange(spawnPoints);
        }

        public SpawningPoint GetNextFreeSpawnPoint(int groupId, bool megabot)
        {
            // The dictionary indexer throws if this group was never added.
            var availablePoints = _spawnPointGroupMap[groupId];
            var count = availablePoints.Count;

            if (count == 0)
            {
                throw new Exception($"Spawn point list for groupId {groupId} is empty!");
            }

            if (count == 1)
            {
                // With one point there is nothing to avoid, so it is returned directly.
                _lastRandomIdx = 0;
                return availablePoints[0];
            }

            int t = 0, random;

            // Redraws while the pick equals the previous index and gives up after 100 attempts. A
            // repeat is therefore still possible, though unlikely.
            do
            {
                t++;
                // Range excludes its upper bound, so this draws 0 to count*8-1, and the modulo
                // maps it onto 0 to count-1. Example: with count 3, draws from 0 to 23 fold onto
                // 0, 1 or 2.
                random = UnityEngine.Random.Range(0, count * 8) % count;
            }
            while (_lastRandomIdx == random && t < 100);
            
            _lastRandomIdx = random;
            
            return availablePoints[random];
        }
    }

    internal sealed class MachinesContainer : IInitialize
    {
        [Inject(true)]
        internal MachineSpawnDispatcher machineSpawnDispatcher { private get; set; }

        /// <summary>
        /// Static so that the static GetMachineCount can read it. It is recreated on each
        /// injection, which drops counts held by any earlier instance.
        /// </summary>
        private static Dictionary<int, int> _machineCountsDict;
        private Dictionary<int, int> _activeMachinesDict = new Dictionary<int, int>();
        private Dictionary<int, List<int>> _activatedMachines = new Dictionary<int, List<int>>();

        public void OnDependenciesInjected()
        {
            _machineCountsDict = new Dictionary<int, int>();
        }

        internal void SetActiveMachineId(int playerId, int machineId)
        {
            // Each player's activated machines are kept in a list with no duplicate ids.
            if (_activatedMachines.TryGetValue(playerId, out var machines))
            {
                if (!machines.Contains(machineId))
                {
                    machines.Add(machineId);
                }
            }
            else
            {
                _activatedMachines.Add(playerId, new List<int> { machineId });
            }

            // The active machine is overwritten regardless of its previous value.
            _activeMachinesDict[playerId] = machineId;
        }

        internal bool HasMachineBeenActivated(int playerId, int machineId)
        {
            return _activatedMachines.TryGetValue(playerId, out var machines) && machines.Contains(machineId);
        }

        /// <summary>
        /// Only the active machine and the count are removed; the activated-machines history is
        /// kept.
        /// </summary>
        internal void UnregisterPlayer(int playerId)
        {
            if (_activeMachinesDict.ContainsKey(playerId))
            {
                _activeMachinesDict.Remove(playerId);
            }

            if (_machineCountsDict.ContainsKey(playerId))
            {
                _machineCountsDict.Remove(playerId);
            }
        }

        /// <summary>
        /// Non-player types and unknown players give machine id 0.
        /// </summary>
        internal int GetActiveMachineId(TargetType type, int playerId)
        {
            switch (type)
            {
                case TargetType.Player:
                    return _activeMachinesDict.TryGetValue(playerId, out var machine) ? machine : 0;
            }

            return 0;
        }

        /// <summary>
        /// Players with no active machine get a key for machine 0.
        /// </summary>
        internal int GetCombinedKeyForActiveMachinePlayerOnly(int playerId)
        {
            return _activeMachinesDict.TryGetValue(playerId, out var machineId)
                ? LookupKey.GetCombinedKeyPlayer(playerId, machineId)
                : LookupKey.GetCombinedKeyPlayer(playerId, 0);
        }

        internal int GetCombinedKeyForActiveMachine(TargetType type, int playerId)
        {
            switch (type)
            {
                case TargetType.Player:
                    return _activeMachinesDict.TryGetValue(playerId, out var machineId)
                        ? LookupKey.GetCombinedKeyPlayer(playerId, machineId)
                        : LookupKey.GetCombinedKeyPlayer(playerId, 0);
            }

            // Other target types always use machine 0.
            return LookupKey.GetCombinedKey(type, playerId, 0);
        }

        internal void RegisterMachineCount(int playerId, int count)
        {
            _machineCountsDict[playerId] = count;
        }

        /// <summary>
        /// For players the indexer throws when no count was registered; other types count as one
        /// machine.
        /// </summary>
        internal static int GetMachineCount(TargetType type, int playerId)
        {
            switch (type)
            {
                case TargetType.Player:
                    return _machineCountsDict[playerId];
            }

            return 1;
        }
    }

    public class GameObjectPoolsSim : IWaitForFrameworkDestruction
    {
        /// <summary>
        /// These pools are created with the instance and destroyed through OnFrameworkDestroyed.
        /// The injected defaultPool is not destroyed here.
        /// </summary>
        public GameObjectPool instantProjectilePool { get; } = new("InstantProjectilePool");

        public GameObjectPool plasmaProjectilePool { get; } = new("PlasmaProjectilePool");

        [Inject(true)] public GameObjectPool defaultPool { get; private set; }

        public void OnFrameworkDestroyed()
        {
            instantProjectilePool.OnFrameworkDestroyed();
            plasmaProjectilePool.OnFrameworkDestroyed();
        }
    }
}

namespace CustomClasses.Simulation.RobotSwitching
{
    [Obsolete("Outdated. Will not work.")]
    internal sealed class AllowRespawnWithSwitcherClientCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        internal PlayerTeamsContainer teamsContainer { private get; set; }
        [Inject(true)]
        internal MachineSpawnDispatcher spawnDispatcher { private get; set; }
        [Inject(true)]
        internal MachinesContainer machineContainer { private get; set; }
        [Inject(true)]
        internal MachineSwitchDispatcher switchDispatcher { private get; set; }
        [Inject(true)]
        internal ReadyToRespawnPresenter presenter { private get; set; }
        [Inject(true)]
        internal GUIInputController gui { private get; set; }
        [Inject(true)]
        internal RobotSelectorControllerSim selectorController { private get; set; }
        [Inject(true)]
        internal LocalPlayerRespawnSync respawnSync { private get; set; }

        internal PlayerIdDependency _dependency;

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as PlayerIdDependency;
            return this;
        }

        public void Execute()
        {
            // Acts only for the local player, and only when the machine switcher is enabled.
            if (teamsContainer.IsMe(_dependency.owner, TargetType.Player))
            {
                if (MachineSwitcherInfo.Enabled)
                {
                    RobotSelectorControllerSim.isRespawning = true;
                    switchDispatcher.OnSwitcherStatusChanged(true);
                    gui.ChangeScreenState(GuiScreens.Garage, GuiInputType.Show);
                    // Both handlers stay attached until RespawnOnSwitch removes them.
                    switchDispatcher.onLocalSwitchMachine += RespawnOnSwitch;
                    switchDispatcher.onLocalRequestSwitchMachine += RespawnWithCurrentMachine;
                }
            }
        }

        private void RespawnWithCurrentMachine(int playerId, int machineId)
        {
            // A switch request counts only when it targets the machine that is already active.
            if (machineContainer.GetActiveMachineId(TargetType.Player, playerId) == machineId)
            {
                RespawnOnSwitch(playerId, machineId);
            }
        }

        private void RespawnOnSwitch(int playerId, int machineId)
        {
            // Unsubscribing first means each Execute leads to at most one respawn request.
            switchDispatcher.onLocalSwitchMachine -= RespawnOnSwitch;
            switchDispatcher.onLocalRequestSwitchMachine -= RespawnWithCurrentMachine;
            RobotSelectorControllerSim.isRespawning = false;
            gui.ChangeScreenState(GuiScreens.Garage, GuiInputType.Hide);
            presenter.RequestRespawn();
        }
    }
}
