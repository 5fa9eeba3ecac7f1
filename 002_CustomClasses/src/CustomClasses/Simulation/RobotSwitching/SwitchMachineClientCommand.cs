/*
 * Applies a switch of a player's active machine on the client. For a live player it copies the old
 * machine's rigidbody pose and velocities into a SpawnPointDependency. It then marks the player
 * dead, runs a self-destruct without cube particles, sets the new active machine and passes the
 * copied point to MachineRespawner.StartSwitch. For a player who is not alive it only records the
 * new active machine. In both cases the dispatcher's OnPlayerSwitchMachine runs last, after the
 * new active id is set.
 */
using Svelto.Command;
using Svelto.IoC;
using CustomClasses.SpawnProtection;
using Simulation;
using Utility;

namespace CustomClasses.Simulation.RobotSwitching
{
    internal sealed class SwitchMachineClientCommand : ICommand, IInjectableCommand
    {
        private SwitchMachineDependency _dependency;

        public SwitchMachineClientCommand() { }

        public SwitchMachineClientCommand(SwitchMachineDependency dependency)
        {
            _dependency = dependency;
        }

        [Inject]
        internal LivePlayersContainer livePlayersContainer { private get; set; }

        [Inject]
        internal MachinesContainer altMachines { private get; set; }

        [Inject]
        internal RigidbodyDataContainer rigidbodyDataContainer { private get; set; }

        [Inject]
        internal MachineSwitchDispatcher switchDispatcher { private get; set; }

        [Inject]
        internal MachineRespawner machineRespawner { private get; set; }

        [Inject]
        internal ICommandFactory commandFactory { private get; set; }

        [Inject]
        internal MachinePreloader preloader { private get; set; }

        [Inject]
        internal PlayerNamesContainer playerNames { private get; set; }

        [Inject]
        internal CustomClasses.SpawnProtection.SpawnProtectionManager spawnProtectionManager { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as SwitchMachineDependency;
            return this;
        }

        public void Execute()
        {
            // This is read before SetActiveMachineId below, so the rigidbody lookup targets the
            // machine being left.
            int oldMachine = altMachines.GetActiveMachineId(TargetType.Player, _dependency.playerId);

            UnityEngine.Rigidbody rbd = rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, _dependency.playerId, oldMachine);
            if (livePlayersContainer.IsPlayerAlive(TargetType.Player, _dependency.playerId))
            {
                // The centre of mass, rotation and velocities are copied before the self-destruct
                // runs.
                var spawnpointDependency = new SpawnPointDependency(rbd.worldCenterOfMass,
                                                                    rbd.rotation,
                                                                    _dependency.playerId,
                                                                    rbd.velocity,
                                                                    rbd.angularVelocity);

                //defer death until we have the spawn location
                livePlayersContainer.MarkAsDead(TargetType.Player, _dependency.playerId);

                // Built with the player id and run at once, with cube-destruction particles turned
                // off for a switch.
                SelfDestructClientCommand selfDestruct = commandFactory.Build<SelfDestructClientCommand>(_dependency.playerId);
                selfDestruct.playCubeDestructionParticles = false;
                selfDestruct.Execute();

                // The active id changes only after the old machine's self-destruct has run.
                altMachines.SetActiveMachineId(_dependency.playerId, _dependency.machineId);
                machineRespawner.StartSwitch(spawnpointDependency);

                //set spawn protection so switchers share the same QoL benefits. 
                if (_dependency.hasSpawnProtection)
                {
                    // Protection starts 0.4 seconds after the switch rather than immediately.
                    TaskRunner.Instance.RunWithDelay(() =>
                    {
                        // The remaining protection is the stored end time minus the time when the
                        // delayed task runs. For example, an end of 105.0 read at 104.6 gives 0.4
                        // seconds, so the delay is not counted twice.
                        spawnProtectionManager.StartProtection(_dependency.playerId,
                            _dependency.spawnProtectionNetworkTime - global::Simulation.NetworkTime.Time);
                    }, 0.4f);
                }
            }
            else
            {
                //just set the owned machine
                altMachines.SetActiveMachineId(_dependency.playerId, _dependency.machineId);
            }

            switchDispatcher.OnPlayerSwitchMachine(_dependency.playerId, _dependency.machineId);
        }
    }
}
