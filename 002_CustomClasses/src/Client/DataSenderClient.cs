/*
 * Builds the local player's motion packet for the server: the position and weapon aim of the
 * machine being driven, or null when nothing should be sent. The injected containers and switch
 * dispatcher supply player state. Machine switches pick the current rigidbody and raycast out of
 * the two dictionaries. Tick counts down the timers that GetByteArray reads. A caller polls
 * GetByteArray and sends any non-null result.
 */
using System.Collections.Generic;
using CustomClasses.Simulation.RobotSwitching;
using Fabric;
using Framework.Tick;
using Svelto.IoC;
using UnityEngine;

namespace Client
{
    //Responsible for sending the current position/input to server
    //Regular reset to server to sync to missed packets. This is much more reliable then state updating
    //As no additional protocols to resync the server is required
    internal sealed class DataSenderClient : IInitialize, ITickable
    {
        [Inject(true)]
        internal PlayerTeamsContainer teamsContainer { get; private set; }

        [Inject(true)]
        internal LivePlayersContainer livePlayersContainer { get; private set; }

        [Inject(true)]
        internal MachineSwitchDispatcher switcher { get; private set; }

        /// <summary>
        /// Keyed by machine id. OnLocalMachineSwitched looks the id up in both maps, so each
        /// machine must be in both before it is switched to.
        /// </summary>
        internal Dictionary<int, Rigidbody> rbs = new Dictionary<int, Rigidbody>();
        internal Dictionary<int, WeaponRaycast> weaponRaycasts = new Dictionary<int, WeaponRaycast>();

        private Rigidbody _currentRb;
        internal WeaponRaycast currentWeaponRaycast;
        /// <summary>
        /// Countdown in seconds. Sending is blocked while it is above zero; it starts at 0.05 after
        /// injection and is set to 0.15 after each switch.
        /// </summary>
        private float _switchTimer = 0;
        private float _moveTimer = 0;
        private bool _deactivated = false;

        private Vector3 _oldPos;
        private Vector3 _oldTarget;

        private int stoppedTicks = 0;

        internal void SetRB(Rigidbody rb)
        {
            _currentRb = rb;
        }

        public void OnDependenciesInjected()
        {
            _deactivated = WorldSwitching.GetGameState() == GameState.SimulationReplay;
            switcher.onLocalSwitchMachine += OnLocalMachineSwitched;
            _switchTimer = 0.05f;
        }

        private void OnLocalMachineSwitched(int playerId, int machine)
        {
            SetRB(rbs[machine]);
            currentWeaponRaycast = weaponRaycasts[machine];
            _switchTimer = 0.15f;
        }

        public void Tick(float deltaSec)
        {
            _switchTimer -= deltaSec;
            _moveTimer -= deltaSec;
        }

        public void Deactivate()
        {
            _deactivated = true;
        }

        public byte[] GetByteArray()
        {
            if (_deactivated || _currentRb == null || currentWeaponRaycast == null ||
                _switchTimer > 0)
            {
                return null;
            }

            if (livePlayersContainer.IsPlayerDead(TargetType.Player, teamsContainer.localPlayerId))
            {
                return null;
            }

            Vector3 cPos = _currentRb.worldCenterOfMass;
            Vector3 cTarget = currentWeaponRaycast.targetPoint;

            // Machine nearly still: once a full second has passed with no larger move (_moveTimer
            // below zero), only every third call sends. For example, calls 1 and 2 return null and
            // call 3 sends.
            if (Vector3.Distance(_oldPos, cPos) < 0.125f && Vector3.Distance(_oldTarget, cTarget) < 3f)
            {
                if (_moveTimer < 0)
                {
                    if (++stoppedTicks % 3 != 0)
                        return null;
                }
            }
            else
            {
                // Any larger move rearms the one-second window during which every call still
                // sends.
                _moveTimer = 1;
            }
            
            _oldPos = cPos;
            _oldTarget = cTarget;
            
            MachineMotionDependency machineMotion = new MachineMotionDependency(
                _currentRb, _currentRb.centerOfMass, currentWeaponRaycast.targetPoint, TimeC.time);

            return machineMotion.Serialise();
        }
    }
}
