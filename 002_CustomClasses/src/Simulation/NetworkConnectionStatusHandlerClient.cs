using Framework.Communication.Dispatcher;
using NetworkEvents;

namespace Simulation
{
    /// <summary>
    /// Turns connection status callbacks into the matching network events.
    /// </summary>
    internal class NetworkConnectionStatusHandlerClient : IConnectionStatusHandlerClient
    {
        readonly IEventDispatcher _eventDispatcher;

        public NetworkConnectionStatusHandlerClient(IEventDispatcher eventDispatcher)
        {
            _eventDispatcher = eventDispatcher;
        }

        public void OnConnectionFailed(string error)
        {
            Utility.Console.LogError("Connection to game server failed: " + error);
            _eventDispatcher.Dispatch(NetworkEvent.OnFailedToConnectToServer);
        }

        public void OnConnectionLost(string error)
        {
            Utility.Console.LogError("Connection to game server lost: " + error);
            _eventDispatcher.Dispatch(NetworkEvent.OnConnectionLost);
        }

        public void OnDisconnected()
        {
            _eventDispatcher.Dispatch(NetworkEvent.OnDisconnectedFromServer);
        }
    }
}
