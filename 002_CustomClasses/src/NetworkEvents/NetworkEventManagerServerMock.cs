using System;
using System.Collections.Generic;
using Framework.Communication.Dispatcher;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace NetworkEvents
{
    /// <summary>
    /// The server side of a game without a server: it runs the commands registered for the
    /// events the local client sends, and every event it sends goes to the local client, the only
    /// player there is.
    /// </summary>
    sealed class NetworkEventManagerServerMock : INetworkEventManagerServer, IInitialize
    {
        [Inject] internal INetworkEventManagerClient networkEventManagerClient { private get; set; }

        readonly Dictionary<NetworkEvent, Type> _events = new Dictionary<NetworkEvent, Type>();
        readonly EventDispatcher _dispatcher = new EventDispatcher();
        NetworkEventManagerClientMock _client;

        public void OnDependenciesInjected()
        {
            _client = networkEventManagerClient as NetworkEventManagerClientMock;
            if (_client != null)
                _client.server = this;
        }

        public void RegisterEvent<T>(NetworkEvent type, ICommand command) where T : NetworkDependency
        {
            if (!_events.ContainsKey(type))
                _events.Add(type, typeof(T));
            _dispatcher.Add(type, command);
        }

        public void SendEventToPlayer(NetworkEvent type, int playerId, NetworkDependency dependency)
        {
            if (_client != null)
                _client.Deliver(type, dependency);
        }

        public void SendEventToPlayers(NetworkEvent type, int[] playerIds, NetworkDependency dependency)
        {
            if (_client != null)
                _client.Deliver(type, dependency);
        }

        public void BroadcastEventToAllPlayers(NetworkEvent type, NetworkDependency dependency)
        {
            if (_client != null)
                _client.Deliver(type, dependency);
        }

        public void ReceiveEvent(NetworkEvent type, NetworkPlayer sender, byte[] data)
        {
            Type dependencyType;
            if (_events.TryGetValue(type, out dependencyType))
                _dispatcher.Dispatch(type, (NetworkDependency)Activator.CreateInstance(dependencyType, data));
        }

        public void ReceiveEvent(NetworkEvent type, NetworkPlayer sender, byte[] data, NetworkViewID viewId)
        {
            Type dependencyType;
            if (_events.TryGetValue(type, out dependencyType))
            {
                var dependency = (NetworkDependencyViewId)Activator.CreateInstance(dependencyType, data);
                dependency.viewId = viewId;
                _dispatcher.Dispatch(type, dependency);
            }
        }

        internal void ReceiveFromClient(NetworkEvent type, NetworkDependency dependency)
        {
            _dispatcher.Dispatch(type, dependency);
        }
    }
}
