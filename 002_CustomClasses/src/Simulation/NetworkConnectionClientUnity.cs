using Framework.Communication.Dispatcher;
using NetworkEvents;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Connects to the game server through the network manager. An attempt the manager refuses is
    /// dispatched as OnFailedToConnectToServer.
    /// </summary>
    internal sealed class NetworkConnectionClientUnity : INetworkConnectionClient
    {
        readonly IEventDispatcher _eventDispatcher;
        readonly INetworkManager _networkManager;

        public NetworkConnectionClientUnity(IEventDispatcher eventDispatcher, INetworkManager networkManager)
        {
            _eventDispatcher = eventDispatcher;
            _networkManager = networkManager;
        }

        public void Connect(string localServerIp, int hostPort)
        {
            NetworkConnectionError error = _networkManager.Connect(localServerIp, hostPort);
            if (error != NetworkConnectionError.NoError)
            {
                Utility.Console.LogError("Could not connect to game server: " + error);
                _eventDispatcher.Dispatch(NetworkEvent.OnFailedToConnectToServer);
            }
        }

        public void Disconnect()
        {
            _networkManager.Disconnect();
        }
    }
}
