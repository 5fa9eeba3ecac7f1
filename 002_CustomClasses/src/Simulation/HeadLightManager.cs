/*
 * Keeps an on/off headlight state for each player and forwards every change to that player's
 * registered light switches. Players are registered from two events: the local player's robot
 * spawning and remote robots spawning in. Each one starts with its light on, an empty callback
 * chain and, if one is available, its input control. Every Tick, during Simulation, the local
 * player's toggle input flips the state once per press. For other players, and for the local
 * player outside Simulation, the input value is copied as the state. RegisterLight and
 * GetLightState need the player to be registered first, because the dictionary indexer throws for
 * a missing key.
 */
using System.Collections.Generic;
using Svelto.IoC;
using System;
using Framework;
using Framework.Tick;
using UnityEngine;
using CustomClasses.Simulation;
using CustomClasses.Utils;

namespace Simulation
{
    // HeadLightManager manages the toggling of head lights between the local and all remote players.
    sealed class HeadLightManager : IInitialize, ITickable, ILateTickable
    {
        [Inject(true)] public PlayerMachineBuiltListener playerMachineBuilt { private get; set; }

        [Inject(true)]
        public MachineSpawnDispatcher machineSpawn { private get; set; }

        [Inject(true)]
        public MachineRootContainer machineRootContainer { private get; set; }

        [Inject(true)]
        internal MachinesContainer machinesContainer { private get; set; }

        [Inject(true)]
        internal DrivingSeatsContainer seatsContainer { private get; set; }

        public void OnDependenciesInjected()
        {
            playerMachineBuilt.OnPlayerRegisterred += PlayerRobotSpawnedIn;
            machineSpawn.onSpawnedIn += RemoteRobotBuilt;
        }

        void PlayerRobotSpawnedIn(int playerId)
        {
            // Tick uses this id to choose press-edge handling over copying the state.
            _myPlayerId = playerId;

            GameObject playerRoot = machineRootContainer.GetMachineRoot(TargetType.Player, playerId, machinesContainer.GetActiveMachineId(TargetType.Player, playerId));
            IMachineControl inputWrapper = InputWrapperUtil.GetInputWrapper(playerRoot);
            InitPlayer(playerId, inputWrapper);
        }

        void RemoteRobotBuilt(SpawnInParamaters data)
        {
            // Only the first input wrapper of a remote machine is read.
            if (data.preloadedMachine.inputWrappers != null)
            {
                InitPlayer(data.playerId, data.preloadedMachine.inputWrappers[0]);
            }
            else
            {
                // Without an input wrapper the player ID still needs to be registered with the light manager.
                InitPlayer(data.playerId, null);
            }
        }

        void InitPlayer(int playerId, IMachineControl machineControl)
        {
            if (machineControl != null)
            {
                // A player without a control still gets state and event entries, but Tick never
                // visits it, so its state stays on.
                _perPlayerMachineControl[playerId] = machineControl;
            }

            // Registering again resets the light to on and replaces the delegate, which drops any
            // switches registered earlier.
            _perPlayerLightState[playerId] = true;
            // Starting from an empty delegate lets the light events be invoked without a null
            // check, even after every switch has unregistered.
            _perPlayerLightEvents[playerId] = delegate(bool a) {};
        }

        public void RegisterLight(HeadLightSwitch light, Action<bool> onSwitch)
        {
            // The player is found by walking up to the machine board root.
            GameObject root = GameUtility.GetMachineBoard(light.transform);
            int playerId = machineRootContainer.GetPlayerFromRoot(TargetType.Player, root);

            _perPlayerLightEvents[playerId] += onSwitch;
        }

        public void UnRegisterLight(HeadLightSwitch light, Action<bool> onSwitch)
        {
            if (machineRootContainer != null)
            {
                GameObject root = GameUtility.GetMachineBoard(light.transform);
                // The callback is removed only while the root is still registered to a player.
                if (machineRootContainer.IsMachineRootRegisterred(TargetType.Player, root))
                {
                    int playerId = machineRootContainer.GetPlayerFromRoot(TargetType.Player, root);
                    _perPlayerLightEvents[playerId] -= onSwitch;
                }
            }
        }

        public void Tick(float deltaSec)
        {
            foreach (var control in _perPlayerMachineControl)
            {
                // Outside Simulation the local player's toggleLight is treated as an absolute
                // state, in the same way as a remote player's.
                if (control.Key == _myPlayerId && WorldSwitching.GetGameState() == GameState.Simulation)
                {
                    ProcessMyLightState(control.Value.toggleLight);
                }
                else
                {
                    ProcessRemoteLightState(control.Key, control.Value.toggleLight);
                }
            }
        }

        public void LateTick(float deltaSec)
        {
        }

        void ProcessMyLightState(bool toggleLight)
        {
            // A held button flips the state only once; _myLastInput blocks further flips until the
            // release clears it.
            if (toggleLight && !_myLastInput)
            {
                _myLastInput = true;
                _perPlayerLightState[_myPlayerId] = !_perPlayerLightState[_myPlayerId];
                _perPlayerLightEvents[_myPlayerId](_perPlayerLightState[_myPlayerId]);
            }

            if (!toggleLight)
            {
                _myLastInput = false;
            }
        }

        void ProcessRemoteLightState(int playerId, bool toggleLight)
        {
            // Switches are invoked only when the mirrored value actually changes.
            if (toggleLight != _perPlayerLightState[playerId])
            {
                _perPlayerLightState[playerId] = toggleLight;
                _perPlayerLightEvents[playerId](toggleLight);
            }
        }

        public bool GetLightState(int playerId)
        {
            return _perPlayerLightState[playerId];
        }

        int _myPlayerId;
        /// <summary>
        /// Records whether the toggle was held on the previous tick.
        /// </summary>
        bool _myLastInput;

        Dictionary<int, bool> _perPlayerLightState = new Dictionary<int, bool>();
        Dictionary<int, IMachineControl> _perPlayerMachineControl = new Dictionary<int, IMachineControl>();
        Dictionary<int, Action<bool>> _perPlayerLightEvents = new Dictionary<int, Action<bool>>();
    }
}
