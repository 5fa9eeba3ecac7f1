using NetworkEvents;
using Svelto.Command;
using UnityEngine;

internal interface INetworkEventManagerServer
{
    void RegisterEvent<T>(NetworkEvent type, ICommand command) where T : NetworkDependency;
    void SendEventToPlayer(NetworkEvent type, int playerId, NetworkDependency dependency);
    void SendEventToPlayers(NetworkEvent type, int[] playerIds, NetworkDependency dependency);
    void BroadcastEventToAllPlayers(NetworkEvent type, NetworkDependency dependency);
    void ReceiveEvent(NetworkEvent type, NetworkPlayer sender, byte[] data);
    void ReceiveEvent(NetworkEvent type, NetworkPlayer sender, byte[] data, NetworkViewID viewId);
}
