using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Closes the game server connection when the scene that holds it goes away.
    /// </summary>
    internal sealed class NetworkDisconnectionOnDestroyClient : MonoBehaviour
    {
        internal INetworkConnectionClient networkConnection;

        void OnDestroy()
        {
            if (networkConnection != null)
                networkConnection.Disconnect();
        }
    }
}
