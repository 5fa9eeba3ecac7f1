/*
 * Keeps one RotorManager for each player machine in a dictionary keyed by combined player and
 * machine ids, and forwards frame and physics ticks to them. Spawn events create a manager for
 * boards containing rotors: a factory-built local manager for the local player, or a directly
 * constructed remote one. That manager is then registered with managerContainer. Despawning a
 * primary machine removes it again. Single rotors join through RegisterRotor, which creates a
 * manager on demand. Ticks reach only the manager of each live player's active machine.
 */
namespace Simulation
{
    internal sealed class RotorController : Svelto.IoC.IInitialize, Framework.Tick.ITickable, Framework.Tick.IPhysicallyTickable
    {
        public RotorController() { }
        [Svelto.IoC.Inject(true)]
        public LivePlayersContainer livePlayers { private get; set; }
        [Svelto.IoC.Inject(true)]
        public MachineSpawnDispatcher spawnDispatcher { private get; set; }
        [Svelto.IoC.Inject(true)]
        public MachineRootContainer machineRootContainer { private get; set; }
        [Svelto.IoC.Inject(true)]
        public PlayerTeamsContainer playerTeamsContainer { private get; set; }
        [Svelto.IoC.Inject(true)]
        public CeilingHeightManager ceilingHeight { private get; set; }
        [Svelto.IoC.Inject(true)]
        public FunctionalCubesManagerFactory functionalCubesManagerFactory { private get; set; }
        [Svelto.IoC.Inject(true)]
        public OverclockerEffectsManager overclockerEffectsEngine { private get; set; }
        [Svelto.IoC.Inject(true)]
        public PlayerModifierContainer modifierContainer { private get; set; }
        [Svelto.IoC.Inject(true)]
        public ManagerContainer managerContainer { private get; set; }
        [Svelto.IoC.Inject(true)]
        public CustomClasses.Simulation.MachinesContainer machineContainer { private get; set; }
        [Svelto.IoC.Inject(true)]
        public CameraHelper cameraHelper { private get; set; }

        /// <summary>
        /// Filled and emptied with LookupKey.GetCombinedKeyPlayer keys. The tick methods look
        /// entries up by the key machineContainer gives for each player's active machine.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Int32, RotorManager> _rotorManagers = new System.Collections.Generic.Dictionary<System.Int32, RotorManager>();

        public void OnDependenciesInjected()
        {
            spawnDispatcher.onSpawnedIn += new MachineSpawnDispatcher.OnSpawnIn(OnMachineSpawned);
            spawnDispatcher.onSpawnedOut += new MachineSpawnDispatcher.OnSpawnOut(OnMachineDespawned);
        }

        private void OnMachineSpawned(SpawnInParamaters p)
        {
            // Machines with no rotors get no manager here, though RegisterRotor can still create
            // one later.
            int rotorCount = p.preloadedMachine.machineBoard.GetComponentsInChildren<CubeRotor>().Length;
            if (rotorCount > 0)
            {
                // CreateRotorManager also stores the manager in _rotorManagers, so it ends up in
                // both places.
                RotorManager manager = CreateRotorManager(p.playerId, p.machineId, p.preloadedMachine.machineBoard);
                managerContainer.RegisterManager<RotorManager>(p.playerId, p.machineId, manager);
            }
        }

        private void OnMachineDespawned(SpawnOutParamaters data)
        {
            // Only primary-machine despawns remove managers; other despawns leave them in place.
            if (data.isPrimaryMachine)
            {
                UnregisterManager(data.playerId, data.machineId);
            }
        }

        private RotorManager CreateRotorManager(System.Int32 playerId, System.Int32 machineId, UnityEngine.GameObject machineBoard)
        {
            // Writing through the indexer below replaces any manager already stored under this
            // key.
            int key = LookupKey.GetCombinedKeyPlayer(playerId, machineId);
            if (playerTeamsContainer.IsMe(playerId, TargetType.Player))
            {
                // The local manager also receives the ceiling height; remote managers are built
                // without it.
                LocalRotorManager localManager = functionalCubesManagerFactory.BuildManagerForLocalPlayer(typeof(LocalRotorManager), new object[] { machineBoard, ceilingHeight, cameraHelper, modifierContainer }) as LocalRotorManager;
                _rotorManagers[key] = localManager;
                return localManager;
            }
            RemoteRotorManager remoteManager = new RemoteRotorManager(machineBoard, cameraHelper, modifierContainer);
            _rotorManagers[key] = remoteManager;
            return remoteManager;
        }

        private void UnregisterManager(System.Int32 playerId, System.Int32 machineId)
        {
            // The key does not depend on i, so at most one entry is removed. If the machine count
            // is zero, nothing is removed.
            for (int i = 0; i < CustomClasses.Simulation.MachinesContainer.GetMachineCount(TargetType.Player, playerId); i++)
            {
                int key = LookupKey.GetCombinedKeyPlayer(playerId, machineId);
                RotorManager manager;
                if (_rotorManagers.TryGetValue(key, out manager))
                {
                    _rotorManagers.Remove(key);
                    // The manager is dropped both from this dictionary and from managerContainer.
                    managerContainer.UnregisterManager<RotorManager>(playerId, manager);
                }
            }
        }

        public void Tick(System.Single deltaTime)
        {
            // A step with no elapsed time updates no manager.
            if (deltaTime <= 0f)
            {
                return;
            }
            foreach (int playerId in livePlayers.GetLivePlayersByTypeInt(TargetType.Player))
            {
                // Other machines of the same player keep their managers but are not ticked.
                int key = machineContainer.GetCombinedKeyForActiveMachinePlayerOnly(playerId);
                RotorManager manager;
                if (_rotorManagers.TryGetValue(key, out manager))
                {
                    manager.Tick(deltaTime);
                }
            }
        }

        public void PhysicsTick(System.Single deltaTime)
        {
            if (deltaTime <= 0f)
            {
                return;
            }
            foreach (int playerId in livePlayers.GetLivePlayersByTypeInt(TargetType.Player))
            {
                int key = machineContainer.GetCombinedKeyForActiveMachinePlayerOnly(playerId);
                RotorManager manager;
                if (_rotorManagers.TryGetValue(key, out manager))
                {
                    manager.PhysicsTick(deltaTime);
                }
            }
        }

        public bool RegisterRotor(CubeRotor rotor)
        {
            UnityEngine.GameObject machineBoard = GameUtility.GetMachineBoard(rotor.T);
            // Returns false when the rotor's board is not a registered player machine root, so the
            // rotor joins no manager.
            if (machineRootContainer.IsMachineRootRegisterred(TargetType.Player, machineBoard))
            {
                int playerId = machineRootContainer.GetPlayerFromRoot(TargetType.Player, machineBoard);
                int machineId = machineRootContainer.GetMachineIdFromRoot(TargetType.Player, machineBoard);
                int key = LookupKey.GetCombinedKeyPlayer(playerId, machineId);
                if (!_rotorManagers.ContainsKey(key))
                {
                    // A manager created here is stored locally but, unlike the spawn path, is not
                    // registered with managerContainer.
                    CreateRotorManager(playerId, machineId, machineBoard).RegisterRotor(rotor);
                }
                else
                {
                    _rotorManagers[key].RegisterRotor(rotor);
                }
                return true;
            }
            return false;
        }

        public void UnregisterRotor(CubeRotor rotor)
        {
            UnityEngine.GameObject machineBoard = GameUtility.GetMachineBoard(rotor.T);
            // Without a board, no key can be found, and the rotor is left alone.
            if (machineBoard == null)
            {
                return;
            }
            if (machineRootContainer.IsMachineRootRegisterred(TargetType.Player, machineBoard))
            {
                int playerId = machineRootContainer.GetPlayerFromRoot(TargetType.Player, machineBoard);
                int machineId = machineRootContainer.GetMachineIdFromRoot(TargetType.Player, machineBoard);
                int key = LookupKey.GetCombinedKeyPlayer(playerId, machineId);
                if (_rotorManagers.ContainsKey(key))
                {
                    _rotorManagers[key].UnregisterRotor(rotor);
                }
            }
            else
            {
                // Once the board is no longer registered its key cannot be rebuilt, so the rotor
                // is removed from every manager.
                RemoveRotorReferenceFromAll(rotor);
            }
        }

        private void RemoveRotorReferenceFromAll(CubeRotor rotor)
        {
            foreach (System.Collections.Generic.KeyValuePair<int, RotorManager> entry in _rotorManagers)
            {
                // CreateRotorManager's `as` cast can store null, so null entries are skipped.
                if (entry.Value != null)
                {
                    entry.Value.UnregisterRotor(rotor);
                }
            }
        }
    }
}
