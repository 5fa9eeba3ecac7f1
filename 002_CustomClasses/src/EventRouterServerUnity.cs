/*
 * Turns incoming ReceiveRemoteEvent calls from clients back into NetworkEvent values and forwards
 * them, with the sending player, to the injected server event manager.
 */
using UnityEngine;

internal sealed class EventRouterServerUnity : MonoBehaviour 
{
	internal INetworkEventManagerServer networkEventManager { private get; set; }

	public void SendRemoteEventToPlayer(NetworkEvents.NetworkEvent type, NetworkPlayer player, byte[] data)
	{
	}
	public void SendRemoteEventToPlayer(NetworkEvents.NetworkEvent type, NetworkPlayer player, byte[] data, NetworkViewID viewId)
	{
	}

	public void BroadcastRemoteEventToAllPlayers(NetworkEvents.NetworkEvent type, byte[] data)
	{
	}
	public void BroadcastRemoteEventToAllPlayers(NetworkEvents.NetworkEvent type, byte[] data, NetworkViewID viewId)
	{
	}

	[RPC]
	void ReceiveRemoteEvent(short type, byte[] data, NetworkMessageInfo info)
	{
		networkEventManager.ReceiveEvent((NetworkEvents.NetworkEvent)type, info.sender, data);
	}

	[RPC]
	void ReceiveRemoteEventViewId(short type, NetworkViewID viewId, byte[] data, NetworkMessageInfo info)
	{
		networkEventManager.ReceiveEvent((NetworkEvents.NetworkEvent)type, info.sender, data, viewId);
	}
}
