using System;
using System.Collections.Generic;
using CustomClasses.Simulation;
using CustomClasses.SpawnProtection;
using Framework.ES;
using Framework.Tick;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Brings robots back: their cubes are cured and, on the next physics tick, the active robot is
    /// placed at its spawn point, marked live and announced as respawned. Weapon managers that want
    /// to know are told while a respawn of the local robot is under way.
    /// </summary>
    internal sealed class MachineRespawner : IEngine, IPhysicallyTickable
    {
        [Inject(true)] internal NetworkMachineManager machineManager { private get; set; }
        [Inject(true)] internal MachinesContainer machinesContainer { private get; set; }
        [Inject(true)] internal RigidbodyDataContainer rigidbodyDataContainer { private get; set; }
        [Inject(true)] internal LivePlayersContainer livePlayersContainer { private get; set; }
        [Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
        [Inject(true)] internal PlayerNamesContainer playerNamesContainer { private get; set; }
        [Inject(true)] internal MachinePreloader machinePreloader { private get; set; }
        [Inject(true)] internal MachineSpawnDispatcher spawnDispatcher { private get; set; }
        [Inject(true)] internal CubeHealingPropagator healingPropagator { private get; set; }
        [Inject(true)] internal HealingReporter healingReporter { private get; set; }
        [Inject(true)] internal SpawnProtectionManager spawnProtectionManager { private get; set; }

        struct PendingSpawn
        {
            public SpawnPointDependency spawnPoint;
            public bool keepMotion;
            public bool withProtection;
        }

        readonly Queue<PendingSpawn> _pending = new Queue<PendingSpawn>();
        readonly List<INotifiableOnRespawn> _notifiables = new List<INotifiableOnRespawn>();

        public Type[] AcceptedComponents()
        {
            return new Type[] { typeof(INotifiableOnRespawn) };
        }

        public void Add(IComponent obj)
        {
            _notifiables.Add(obj as INotifiableOnRespawn);
        }

        public void Remove(IComponent obj)
        {
            _notifiables.Remove(obj as INotifiableOnRespawn);
        }

        /// <summary>
        /// withProtection gives the player spawn protection once placed.
        /// </summary>
        public void StartRespawn(SpawnPointDependency spawnPoint, bool withProtection)
        {
            Enqueue(spawnPoint, false, withProtection);
        }

        /// <summary>
        /// A robot switch: the new active robot takes over the old one's motion.
        /// </summary>
        public void StartSwitch(SpawnPointDependency spawnPoint)
        {
            Enqueue(spawnPoint, true, false);
        }

        public void DoSpawnProtection(SpawnPointDependency spawnPoint)
        {
            spawnProtectionManager.StartProtection(spawnPoint.owner, spawnPoint.spawnProtectionTime);
        }

        public void CurePlayerCubes(int playerId)
        {
            CurePlayerCubes(playerId, machinesContainer.GetActiveMachineId(TargetType.Player, playerId), false, true, null);
        }

        /// <summary>
        /// Every cube of the robot gets its full health back and is shown again. showBoard also
        /// shows the robot itself; reportCured tells the healing listeners which cubes came back.
        /// </summary>
        public void CurePlayerCubes(int playerId, int machineId, bool showBoard = true, bool reportCured = true, Action onCured = null)
        {
            int combinedKey = LookupKey.GetCombinedKeyPlayer(playerId, machineId);
            IMachineMap machineMap = machineManager.GetMachineMapLookupKey(combinedKey);
            if (machineMap == null)
                return;

            FasterList<InstantiatedCube> cured = new FasterList<InstantiatedCube>();
            foreach (InstantiatedCube cube in machineMap.GetAllInstantiatedCubes())
            {
                cube.pendingDamage = 0;
                cube.lastDamageApplied = 0;
                cube.lastShieldDamageApplied = 0;
                if (cube.health >= cube.totalHealth)
                    continue;

                cube.health = cube.totalHealth;
                cured.Add(cube);

                MachineCell cell = machineMap.GetCellAt(cube.gridPos);
                if (cell != null && cell.gameObject != null)
                    cell.gameObject.SetActive(true);
            }
            healingPropagator.GetCurableCubes(combinedKey).Clear();

            if (showBoard)
            {
                PreloadedMachine preloadedMachine = machinePreloader.GetPreloadedMachine(playerNamesContainer.GetPlayerName(playerId), machineId);
                preloadedMachine.machineBoard.SetActive(true);
            }

            if (reportCured && cured.Count > 0)
                healingReporter.ReportCubesRespawned(playerId, playerId, cured, TargetType.Player);

            if (onCured != null)
                onCured();
        }

        public void PhysicsTick(float deltaSec)
        {
            while (_pending.Count > 0)
                Spawn(_pending.Dequeue());
        }

        void Enqueue(SpawnPointDependency spawnPoint, bool keepMotion, bool withProtection)
        {
            if (playerTeamsContainer.IsMe(spawnPoint.owner, TargetType.Player))
                NotifyRespawnActive(true);

            _pending.Enqueue(new PendingSpawn { spawnPoint = spawnPoint, keepMotion = keepMotion, withProtection = withProtection });
        }

        void Spawn(PendingSpawn pending)
        {
            SpawnPointDependency spawnPoint = pending.spawnPoint;
            int playerId = spawnPoint.owner;
            int machineId = machinesContainer.GetActiveMachineId(TargetType.Player, playerId);
            string playerName = playerNamesContainer.GetPlayerName(playerId);
            PreloadedMachine preloadedMachine = machinePreloader.GetPreloadedMachine(playerName, machineId);

            CurePlayerCubes(playerId, machineId, true, true, null);

            // The spawn point is where the robot's centre of mass goes.
            Rigidbody rb = rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, playerId);
            rb.position = spawnPoint.position - spawnPoint.rotation * preloadedMachine.machineInfo.InitialCenterOfMass;
            rb.rotation = spawnPoint.rotation;
            rb.velocity = pending.keepMotion ? spawnPoint.velocity : Vector3.zero;
            rb.angularVelocity = pending.keepMotion ? spawnPoint.angularVelocity : Vector3.zero;

            livePlayersContainer.MarkAsLive(TargetType.Player, playerId);

            if (pending.withProtection)
                DoSpawnProtection(spawnPoint);

            spawnDispatcher.RaisePlayerRespawnedIn(playerId, machineId, playerTeamsContainer.GetPlayerTeam(TargetType.Player, playerId), playerName, preloadedMachine);

            if (playerTeamsContainer.IsMe(playerId, TargetType.Player))
                NotifyRespawnActive(false);
        }

        void NotifyRespawnActive(bool active)
        {
            for (int i = 0; i < _notifiables.Count; i++)
                _notifiables[i].RespawnActive(active);
        }
    }
}
