/*
 * Fans robot-switch events out to whichever delegates are subscribed. OnPlayerSwitchMachine asks
 * playerTeamsContainer whether the player id is the local player. For the local player it fires
 * beforeLocalSwitchMachine and then onLocalSwitchMachine; for anyone else it fires
 * onRemoteSwitchMachine. In both cases onAnySwitchMachine fires last. playerTeamsContainer must be
 * injected before either switch method runs.
 */
using System;

namespace CustomClasses.Simulation.RobotSwitching
{
    internal sealed class MachineSwitchDispatcher
    {
        internal delegate void PlayerSwitchMachine(int playerId, int machineId);
        internal delegate void LocalPlayerSwitchMachineRequest(int playerId, int requestedMachineId);
        internal delegate void LocalPlayerMachineUnderRepairs(int machineId, float time);

        /// <summary>
        /// Fired only for the local player, when they ask to switch and before any server answer
        /// arrives.
        /// </summary>
        internal LocalPlayerSwitchMachineRequest onLocalRequestSwitchMachine;

        internal PlayerSwitchMachine onLocalSwitchMachine;
        internal PlayerSwitchMachine onRemoteSwitchMachine;
        internal PlayerSwitchMachine onAnySwitchMachine;
        internal PlayerSwitchMachine beforeLocalSwitchMachine;

        internal LocalPlayerMachineUnderRepairs onMachineUnderRepairs;

        [Svelto.IoC.Inject]
        internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

        /// <summary>
        /// A throwing local or remote listener is logged and does not stop onAnySwitchMachine from
        /// firing afterwards.
        /// </summary>
        internal void OnPlayerSwitchMachine(int playerId, int machineId)
        {
            if (playerTeamsContainer.IsMe(playerId, TargetType.Player))
            {
                InvokeTryCatched(() => this.beforeLocalSwitchMachine?.Invoke(playerId, machineId));
                InvokeTryCatched(() => this.onLocalSwitchMachine?.Invoke(playerId, machineId));
            }
            else
            {
                InvokeTryCatched(() => this.onRemoteSwitchMachine?.Invoke(playerId, machineId));
            }
            InvokeTryCatched(() => this.onAnySwitchMachine?.Invoke(playerId, machineId));
        }

        /// <summary>
        /// A request for any player other than the local one is dropped with no event and no log.
        /// </summary>
        internal void OnPlayerRequestSwitchMachine(int playerId, int machineId)
        {
            if (playerTeamsContainer.IsMe(playerId, TargetType.Player))
            {
                InvokeTryCatched(() => this.onLocalRequestSwitchMachine?.Invoke(playerId, machineId)); //local player
            }
        }

        internal void OnLocalMachineUnderRepairs(int machineId, float time)
        {
            InvokeTryCatched(() => this.onMachineUnderRepairs?.Invoke(machineId, time));
        }

        internal void OnSwitcherStatusChanged(bool allowed)
        {
            InvokeTryCatched(() => this.onSwitcherStatusChanged?.Invoke(allowed));
        }

        internal System.Action<bool> onSwitcherStatusChanged;

        /// <summary>
        /// Wraps one event invocation so that an exception is logged through Unity's LogError
        /// instead of spreading. A null delegate is skipped by the ?. call, so an event with no
        /// subscribers does nothing. The protection covers the whole event, not each subscriber: if
        /// one handler in a multicast delegate throws, the handlers after it on that same delegate
        /// do not run.
        /// </summary>
        private void InvokeTryCatched(Action a) {
			try {
				a.Invoke(); 
			}
			catch (Exception ex) {
                UnityEngine.Debug.LogError($"An error occured while dispatching event!\n{ex}");
			}
        }
    }
}
