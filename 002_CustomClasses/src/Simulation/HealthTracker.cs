using System;
using System.Collections.Generic;
using CustomClasses.Simulation;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// Health of every player robot, by combined player and machine key. Health is the sum of the
    /// health of the cubes still on the robot; it is read again from the machine map after every
    /// destruction, heal and respawn, and the difference is reported.
    /// </summary>
    internal sealed class HealthTracker : IInitialize, IWaitForFrameworkDestruction
    {
        internal sealed class HealthState
        {
            public IMachineMap machineMap;
            public int currentHealth;
            public int currentMaxHealth;
        }

        public event Action<int, int> OnPlayerHealthInit = delegate { };
        public event Action<int, int, int, TargetType> OnPlayerHealthChanged = delegate { };

        [Inject(true)] internal MachineSpawnDispatcher spawnDispatcher { private get; set; }
        [Inject(true)] internal DestructionReporter destructionReporter { private get; set; }
        [Inject(true)] internal HealingReporter healingReporter { private get; set; }
        [Inject(true)] internal MachinesContainer machinesContainer { private get; set; }

        readonly Dictionary<int, HealthState> _states = new Dictionary<int, HealthState>();

        public void OnDependenciesInjected()
        {
            spawnDispatcher.onSpawnedIn += HandleOnSpawnedIn;
            spawnDispatcher.onRespawnedIn += HandleOnRespawnedIn;
            spawnDispatcher.onSpawnedOut += HandleOnSpawnedOut;
            destructionReporter.OnAnyPlayerCubesDestroyed += HandleOnCubesDestroyed;
            healingReporter.OnPlayerCubesHealed += HandleOnCubesHealed;
            healingReporter.OnPlayerCubesRespawned += HandleOnCubesHealed;
        }

        public void OnFrameworkDestroyed()
        {
            spawnDispatcher.onSpawnedIn -= HandleOnSpawnedIn;
            spawnDispatcher.onRespawnedIn -= HandleOnRespawnedIn;
            spawnDispatcher.onSpawnedOut -= HandleOnSpawnedOut;
            destructionReporter.OnAnyPlayerCubesDestroyed -= HandleOnCubesDestroyed;
            healingReporter.OnPlayerCubesHealed -= HandleOnCubesHealed;
            healingReporter.OnPlayerCubesRespawned -= HandleOnCubesHealed;
        }

        public HealthState GetHealthStateLookupKey(int combinedKey)
        {
            return _states[combinedKey];
        }

        /// <summary>
        /// Health of the player's active robot from 0 to 1.
        /// </summary>
        public float GetCurrentHealthPercent(int playerId)
        {
            HealthState state;
            if (!_states.TryGetValue(GetActiveKey(playerId), out state) || state.currentMaxHealth <= 0)
                return 0f;
            return (float)state.currentHealth / state.currentMaxHealth;
        }

        void HandleOnSpawnedIn(SpawnInParamaters data)
        {
            HealthState state = new HealthState();
            state.machineMap = data.preloadedMachine.machineMap;
            foreach (InstantiatedCube cube in state.machineMap.GetAllInstantiatedCubes())
                state.currentMaxHealth += cube.totalHealth;
            state.currentHealth = ComputeHealth(state.machineMap);
            _states[LookupKey.GetCombinedKeyPlayer(data.playerId, data.machineId)] = state;

            OnPlayerHealthInit(data.playerId, state.currentHealth);
        }

        void HandleOnRespawnedIn(SpawnInParamaters data)
        {
            HealthState state;
            if (_states.TryGetValue(LookupKey.GetCombinedKeyPlayer(data.playerId, data.machineId), out state))
                UpdateHealth(data.playerId, data.playerId, state, TargetType.Player);
        }

        void HandleOnSpawnedOut(SpawnOutParamaters data)
        {
            int machineCount = MachinesContainer.GetMachineCount(TargetType.Player, data.playerId);
            for (int machineId = 0; machineId < machineCount; machineId++)
                _states.Remove(LookupKey.GetCombinedKeyPlayer(data.playerId, machineId));
        }

        void HandleOnCubesDestroyed(int shooterId, int hitPlayerId, FasterList<InstantiatedCube> cubes, bool machineDestroyed)
        {
            HealthState state;
            if (_states.TryGetValue(GetActiveKey(hitPlayerId), out state))
                UpdateHealth(shooterId, hitPlayerId, state, TargetType.Player);
        }

        void HandleOnCubesHealed(int shooterId, int healedPlayerId, FasterList<InstantiatedCube> cubes, TargetType shooterTargetType)
        {
            HealthState state;
            if (_states.TryGetValue(GetActiveKey(healedPlayerId), out state))
                UpdateHealth(shooterId, healedPlayerId, state, shooterTargetType);
        }

        void UpdateHealth(int shooterId, int playerId, HealthState state, TargetType shooterTargetType)
        {
            int health = ComputeHealth(state.machineMap);
            int delta = health - state.currentHealth;
            state.currentHealth = health;
            if (delta != 0)
                OnPlayerHealthChanged(shooterId, playerId, delta, shooterTargetType);
        }

        int GetActiveKey(int playerId)
        {
            return LookupKey.GetCombinedKeyPlayer(playerId, machinesContainer.GetActiveMachineId(TargetType.Player, playerId));
        }

        static int ComputeHealth(IMachineMap machineMap)
        {
            int health = 0;
            foreach (InstantiatedCube cube in machineMap.GetRemainingCubes())
                health += cube.health;
            return health;
        }
    }
}
