/*
 * INetworkManager that passes connect, disconnect and peer type to Unity's legacy Network API, and
 * always reports zero round trip time.
 */
using UnityEngine;

internal class NetworkManagerUnity : INetworkManager
{
	public float RTT { get { return 0.0f; } }
	public NetworkPeerType PeerType { get { return Network.peerType; } }

	public NetworkConnectionError Connect(string ip, int port)
	{
		return Network.Connect(ip, port);
	}

	public void Disconnect()
	{
		Network.Disconnect();
	}
}
