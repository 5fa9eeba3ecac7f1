/*
 * Sends events to the server only while this peer is a client with a live connection, and hands
 * each incoming event, with its sender, to the injected client event manager.
 */
using UnityEngine;

public sealed class EventRouterClientUnity : MonoBehaviour 
{
	internal INetworkEventManagerClient networkEventManager { private get; set; }

	public void SendRemoteEvent(NetworkEvents.NetworkEvent type, byte[] data)
	{
		if (Network.peerType == NetworkPeerType.Client && Network.connections.Length > 0)
			networkView.RPC("ReceiveRemoteEvent", RPCMode.Server, (short)type, data);
	}
	
	[RPC]
	void ReceiveRemoteEvent(int type, byte[] data, NetworkMessageInfo info) 
	{
		networkEventManager.ReceiveEvent((NetworkEvents.NetworkEvent)type, info.sender, data);
	}
}
