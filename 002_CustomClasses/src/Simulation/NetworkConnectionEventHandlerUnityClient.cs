using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Receives Unity's network connection messages and passes them to the status handler.
    /// </summary>
    internal sealed class NetworkConnectionEventHandlerUnityClient : MonoBehaviour
    {
        internal IConnectionStatusHandlerClient connectionStatusHandler;

        void OnFailedToConnect(NetworkConnectionError error)
        {
            connectionStatusHandler.OnConnectionFailed(error.ToString());
        }

        void OnDisconnectedFromServer()
        {
            connectionStatusHandler.OnConnectionLost("Disconnected from server");
        }
    }
}
