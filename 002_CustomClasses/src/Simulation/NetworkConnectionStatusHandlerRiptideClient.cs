using CustomClasses.Networking;
using Framework.Communication.Dispatcher;

namespace Simulation
{
    /// <summary>
    /// Listens to the Riptide client for a failed connection attempt or a dropped connection.
    /// </summary>
    internal sealed class NetworkConnectionStatusHandlerRiptideClient : NetworkConnectionStatusHandlerClient
    {
        public NetworkConnectionStatusHandlerRiptideClient(IEventDispatcher eventDispatcher, NetworkManagerRiptide networkManager)
            : base(eventDispatcher)
        {
            networkManager.Client.ConnectionFailed += (sender, args) => OnConnectionFailed("Riptide connection failed");
            networkManager.Client.Disconnected += (sender, args) => OnConnectionLost("Riptide client disconnected");
        }
    }
}
