/*
 * INetworkManager that does no networking: it reports zero round trip time, a server peer type and
 * a successful connect.
 */
using UnityEngine;

internal class NetworkManagerMock : INetworkManager
{
	public float RTT { get { return .0f; } }
	public NetworkPeerType PeerType { get { return NetworkPeerType.Server; } }

	public NetworkConnectionError Connect(string ip, int port)
	{
		return NetworkConnectionError.NoError;
	}

	public void Disconnect()
	{
	}
}
