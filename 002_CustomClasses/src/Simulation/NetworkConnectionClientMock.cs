using Framework.Communication.Dispatcher;

namespace Simulation
{
    /// <summary>
    /// The connection used while a replay plays back: it reaches no server, so connecting and
    /// disconnecting do nothing.
    /// </summary>
    internal sealed class NetworkConnectionClientMock : INetworkConnectionClient
    {
        public NetworkConnectionClientMock(IEventDispatcher eventDispatcher, INetworkManager networkManager)
        {
        }

        public void Connect(string localServerIp, int hostPort)
        {
        }

        public void Disconnect()
        {
        }
    }
}
