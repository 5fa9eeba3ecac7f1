using System;
using System.Collections.Generic;
using Framework.Communication.Dispatcher;
using Riptide;
using Svelto.Command;

namespace NetworkEvents
{
    /// <summary>
    /// The client side of a game without a server: sent events go straight to the local server
    /// mock, and whatever it sends back is dispatched here as if it had arrived.
    /// </summary>
    sealed class NetworkEventManagerClientMock : INetworkEventManagerClient
    {
        readonly Dictionary<NetworkEvent, Type> _events = new Dictionary<NetworkEvent, Type>();
        readonly EventDispatcher _dispatcher = new EventDispatcher();

        internal NetworkEventManagerServerMock server;

        public void RegisterEvent(NetworkEvent type, ICommand command)
        {
            _dispatcher.Add(type, command);
        }

        public void RegisterEvent<T>(NetworkEvent type, ICommand command) where T : NetworkDependency
        {
            if (!_events.ContainsKey(type))
                _events.Add(type, typeof(T));
            _dispatcher.Add(type, command);
        }

        public void SendEventToServer(NetworkEvent type, NetworkDependency dependency, MessageSendMode sendMode = MessageSendMode.Reliable)
        {
            if (server != null)
                server.ReceiveFromClient(type, dependency);
        }

        public void ReceiveEvent<T>(NetworkEvent type, T player, byte[] data)
        {
            Type dependencyType;
            if (_events.TryGetValue(type, out dependencyType))
                _dispatcher.Dispatch(type, (NetworkDependency)Activator.CreateInstance(dependencyType, data));
            else
                _dispatcher.Dispatch(type);
        }

        internal void Deliver(NetworkEvent type, NetworkDependency dependency)
        {
            _dispatcher.Dispatch(type, dependency);
        }
    }
}
