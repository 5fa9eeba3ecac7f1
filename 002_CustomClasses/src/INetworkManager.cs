/*
 * Reports RTT and peer type, connects by IP and port returning a NetworkConnectionError, and
 * disconnects.
 */
using UnityEngine;

internal interface INetworkManager
{
    float RTT { get; }
    NetworkPeerType PeerType { get; }

    NetworkConnectionError Connect(string ip, int port);
    void Disconnect();
}
