/*
 * Client-side hub for network events. Commands are registered per NetworkEvent on an
 * EventDispatcher, optionally together with the NetworkDependency type that carries the event's
 * payload. Outgoing events are serialised, may be recorded for replay, and go out through a
 * Riptide router that exists only if the manager was built during the Simulation state. Incoming
 * bytes are rebuilt into the registered payload type by a cached constructor delegate, tagged with
 * the sender's player id, optionally recorded, and dispatched to the registered commands.
 */
using Framework.Communication.Dispatcher;
using Framework.Tick;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Svelto.Command;
using Utility;
using CustomClasses.ReplaySystem;
using CustomClasses.ReplaySystem.Events;
using CustomClasses;
using Svelto.IoC;
using CustomClasses.Networking;
using Riptide;

namespace NetworkEvents
{
    sealed class NetworkEventManagerClient : INetworkEventManagerClient
    {
        /// <summary>
        /// Payload type per event, filled only by the generic RegisterEvent; events missing here
        /// are ignored on receive.
        /// </summary>
        readonly Dictionary<NetworkEvent, Type> _events = new Dictionary<NetworkEvent, Type>();
        readonly EventDispatcher _dispatcher;
        [Inject]
        public NetworkClientPool playerManager { private get; set; }
        [Inject]
        public IReplayRecorder replayRecorder { private get; set; }

        NetworkMachineSyncUnityClient _machineSync = null;
        readonly EventRouterClientRiptide _remoteSender = null;

        public NetworkEventManagerClient()
        {
            _dispatcher = new EventDispatcher();

            if(WorldSwitching.GetGameState() == GameState.Simulation) {
                // Created only in Simulation; in other states sends stop after the checks below.
                _remoteSender = new EventRouterClientRiptide(this, NetworkManagerRiptide.Instance);
            }
        }

        public void RegisterEvent(NetworkEvent type, ICommand command)
        {
            _dispatcher.Add(type, command);
        }

        public void RegisterEvent<T>(NetworkEvent type, ICommand command)
            where T : NetworkDependency
        {
            // Registering an event again keeps the first payload type and only logs a mismatch;
            // the command is added in either case.
            if (_events.ContainsKey(type))
            {
                Type dependencyType = _events[type];
                if (dependencyType != typeof(T))
                {
                    Utility.Console.LogStackTrace($"Registered multiple of NetworkEvent.{type} but dependency types don't match. Previous type: {dependencyType}, New type: {typeof(T)}. This will cause problems.");
                }
            }
            else _events.Add(type, typeof(T));
            _dispatcher.Add(type, command);
        }

        public void SendEventToServer(NetworkEvent type, NetworkDependency dependency, MessageSendMode sendMode = MessageSendMode.Reliable)
        {
            // Replay playback never sends to the server.
            if(WorldSwitching.GetGameState() == GameState.SimulationReplay)
                return;

            byte[] data = dependency.Serialise();

            // Cached once found; until then, every send searches again.
            if(_machineSync == null) {
                _machineSync = GameObject.FindObjectOfType<NetworkMachineSyncUnityClient>();
            }

            // Sends are dropped while the sync component is missing, disabled or inactive in the
            // hierarchy.
            if(_machineSync == null || !_machineSync.enabled || !_machineSync.gameObject.activeInHierarchy) {
                return;
            }

            // Outgoing recording uses the RecordOnSend check, while incoming recording uses
            // IsBlacklisted.
            if (replayRecorder.IsRecording && ReplayNetworkEvent.RecordOnSend(type))
            {
                replayRecorder.RecordEvent(new ReplayNetworkEvent(type, dependency.senderId, data));
            }

            if(_remoteSender != null) {
                _remoteSender.SendRemoteEvent(type, data, sendMode);
            }
        }

        /// <summary>
        /// Static, so each compiled constructor is built once per payload type and shared by all
        /// instances.
        /// </summary>
        static Dictionary<Type, ObjectActivatorDelegate> _Activators = new Dictionary<Type, ObjectActivatorDelegate>();

        readonly Type[] _activatorParameterTypes = new Type[] { typeof(byte[]) };

        public void ReceiveEvent<T>(NetworkEvent type, T senderPlayer, byte[] dependencyData)
        {
            try
            {
                int playerId = playerManager.GetPlayerId(senderPlayer);
                if (_events.TryGetValue(type, out Type dependencyType))
                {
                    if (typeof(NetworkDependency).IsAssignableFrom(dependencyType))
                    {
                        if (!_Activators.TryGetValue(dependencyType, out ObjectActivatorDelegate activator))
                        {
                            // Needs a public instance constructor taking a single byte[]; the
                            // received bytes are passed to it unchanged.
                            ConstructorInfo constructorInfo = dependencyType.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, CallingConventions.HasThis, _activatorParameterTypes, null);
                            activator = ObjectActivator.GetActivator(constructorInfo);
                            _Activators[dependencyType] = activator;
                        }
                        NetworkDependency eventDependency = (NetworkDependency)activator(new object[] { dependencyData });

                        // senderId comes from the sender lookup, not from the payload bytes.
                        eventDependency.senderId = playerId;

                        if (replayRecorder.IsRecording && ReplayNetworkEvent.IsBlacklisted(type) == false)
                        {
                            replayRecorder.RecordEvent(new ReplayNetworkEvent(type, playerId, dependencyData));
                        }
                        _dispatcher.Dispatch(type, eventDependency);
                    }
                    else
                    {
                        // A registered type that is not a NetworkDependency subclass is dispatched
                        // with no payload.
                        _dispatcher.Dispatch(type);
                    }
                }
            }
            catch (Exception e)
            {
                Utility.Console.LogError($"Error occured while receiving event of type {type}");
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>
        /// View-id variant: builds the payload with Activator.CreateInstance on every call instead
        /// of the cached delegate, needs the registered type to derive from
        /// NetworkDependencyViewId, and has no exception handling, so errors reach the caller.
        /// </summary>
        public void ReceiveEvent<T>(NetworkEvent type, T senderPlayer, byte[] data, UnityEngine.NetworkViewID viewId)
        {
            int playerId = playerManager.GetPlayerId(senderPlayer);
            if (_events.TryGetValue(type, out Type dependencyType))
            {
                NetworkDependencyViewId dependency = (Activator.CreateInstance(dependencyType, new object[] { data }) as NetworkDependencyViewId);
                dependency.viewId = viewId;
                dependency.senderId = playerId;
                _dispatcher.Dispatch(type, dependency);
            }
        }
    }

    /// <summary>
    /// Event arguments that carry one player id.
    /// </summary>
    sealed class PlayerIdEventArgs : EventArgs
    {
        public int playerId;

        public PlayerIdEventArgs(int _playerId)
        {
            playerId = _playerId;
        }
    }
}
