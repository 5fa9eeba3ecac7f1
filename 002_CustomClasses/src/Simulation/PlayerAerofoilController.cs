/*
 * Keeps one PlayerAerofoilManager per machine of the local player and drives only the manager of
 * the active machine. Each aerofoil is routed to its machine's manager. That manager is built and
 * registered with the ManagerContainer the first time the machine needs one. A machine switch
 * changes the active id, and cube destruction or a local respawn asks the active manager to
 * recalculate. OnFrameworkInitialized makes the event subscriptions and OnFrameworkDestroyed
 * removes them.
 */
using System;
using System.Collections.Generic;
using CustomClasses.Simulation;
using CustomClasses.Simulation.RobotSwitching;
using Framework.ES;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    sealed class PlayerAerofoilController : IWaitForFrameworkInitialization, IWaitForFrameworkDestruction, Framework.Tick.IPhysicallyTickable
    {
        private Action<PlayerAerofoilManager> _buildManagerFunc;
        private Dictionary<int, PlayerAerofoilManager> _managersPerMachine = new Dictionary<int, PlayerAerofoilManager>();
        /// <summary>
        /// Stays 0 until the first local machine switch arrives.
        /// </summary>
        private int _activeMachineId;

        [Inject] internal MachineSwitchDispatcher switchDispatcher { private get; set; }
        [Inject] internal DestructionReporter destructionReporter { private get; set; }
        [Inject] internal HealingReporter healingReporter { private get; set; }
        [Inject] internal PlayerTeamsContainer teamsContainer { private get; set; }
        [Inject] internal ManagerContainer managerContainer { private get; set; }

        /// <summary>
        /// Reads the active machine's manager straight from the dictionary, whose indexer throws if
        /// that machine has no manager yet.
        /// </summary>
        public float verticalCarryingMass => _managersPerMachine[_activeMachineId].verticalCarryingMass;

        public float horizontalCarryingMass => _managersPerMachine[_activeMachineId].horizontalCarryingMass;

        public void OnFrameworkInitialized()
        {
            switchDispatcher.onLocalSwitchMachine += HandleLocalMachineSwitched;
            destructionReporter.OnLocalPlayerCubesDestroyed += LocalPlayerCubesDestroyed;
            healingReporter.OnPlayerCubesRespawned += PlayerCubesRespawned;
        }

        public void OnFrameworkDestroyed()
        {
            switchDispatcher.onLocalSwitchMachine -= HandleLocalMachineSwitched;
            destructionReporter.OnLocalPlayerCubesDestroyed -= LocalPlayerCubesDestroyed;
            healingReporter.OnPlayerCubesRespawned -= PlayerCubesRespawned;
        }

        private void LocalPlayerCubesDestroyed(int shooterId, FasterList<InstantiatedCube> cubes, bool machineDestroyed)
        {
            try
            {
                // A destroyed machine is skipped; otherwise the active manager, if there is one,
                // schedules a recalculation. Exceptions are logged and not passed back to the
                // reporter.
                if (!machineDestroyed && _managersPerMachine.ContainsKey(_activeMachineId))
                {
                    _managersPerMachine[_activeMachineId].StartRecalculatingValues();
                }
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
            }
        }

        private void PlayerCubesRespawned(int shooterId, int playerId, FasterList<InstantiatedCube> cubes, TargetType targetType)
        {
            try
            {
                // Only respawns that belong to the local player trigger a recalculation.
                if (teamsContainer.IsMe(playerId, TargetType.Player) && _managersPerMachine.ContainsKey(_activeMachineId))
                {
                    _managersPerMachine[_activeMachineId].StartRecalculatingValues();
                }
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
            }
        }

        private void HandleLocalMachineSwitched(int playerId, int machineId)
        {
            _activeMachineId = machineId;
        }

        /// <summary>
        /// Set this before the first AddAerofoil, because a manager built while it is null gets no
        /// setup callback.
        /// </summary>
        internal void SetBuilderFunc(Action<PlayerAerofoilManager> d)
        {
            _buildManagerFunc = d;
        }

        public void AddAerofoil(CubeAerofoil aerofoil, int machineId)
        {
            PlayerAerofoilManager manager;
            if (_managersPerMachine.TryGetValue(machineId, out manager))
            {
                manager.AddAerofoil(aerofoil);
            }
            else
            {
                // Only a machine's first aerofoil creates and registers its manager, so each
                // machine is registered once.
                manager = BuildManager();
                manager.AddAerofoil(aerofoil);
                _managersPerMachine[machineId] = manager;
                managerContainer.RegisterManager(teamsContainer.localPlayerId, machineId, manager);
            }
        }

        public void RemoveAerofoil(CubeAerofoil aerofoil, int machineId)
        {
            PlayerAerofoilManager manager;
            // Aerofoils of a machine with no manager are ignored, and a manager stays in the map
            // after its last aerofoil leaves.
            if (_managersPerMachine.TryGetValue(machineId, out manager))
            {
                manager.RemoveAerofoil(aerofoil);
            }
        }

        private PlayerAerofoilManager BuildManager()
        {
            PlayerAerofoilManager manager = new PlayerAerofoilManager();
            _buildManagerFunc?.Invoke(manager);
            return manager;
        }

        public void PhysicsTick(float deltaSec)
        {
            PlayerAerofoilManager manager;
            // Managers of machines that are not active get no physics tick.
            if (_managersPerMachine.TryGetValue(_activeMachineId, out manager))
            {
                manager.OnPhysicsTick(deltaSec);
            }
        }
    }
}
