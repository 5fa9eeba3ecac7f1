using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Sits on the network object of a battle: the machine data the server's network view
/// serialises to this client is handed to the machine sync client. While it is enabled and
/// active, network events may be sent.
/// </summary>
internal sealed class NetworkMachineSyncUnityClient : MonoBehaviour
{
    [Inject] internal MachineSyncClient machineSyncClient { private get; set; }

    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        if (stream.isReading && machineSyncClient != null)
            machineSyncClient.ReceiveData(stream);
    }
}
