/*
 * A MonoBehaviour that builds a NetworkClientPool and a NetworkEventManagerClient in Initialise,
 * gives the pool to the manager as its playerManager, and logs when disconnected from the server.
 */
using NetworkEvents;
using UnityEngine.SceneManagement;
using Framework.Communication.Dispatcher;

public sealed class LobbyGameClient : UnityEngine.MonoBehaviour
{
    private INetworkEventManagerClient _networkEventManagerClient;
    private NetworkClientPool _clientPool;
    private IEventDispatcher _dispatcher;

    private void Initialise()
    {
        _clientPool = new NetworkClientPool();

        _networkEventManagerClient = new global::NetworkEvents.NetworkEventManagerClient();
        (_networkEventManagerClient as global::NetworkEvents.NetworkEventManagerClient).playerManager = _clientPool;
    }

    private void OnDisconnectedFromServer()
    {
        Utility.Console.Log("Disconnected");
    }
}
