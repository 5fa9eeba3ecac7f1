/*
 * Receives incoming data from a Unity networking BitStream.
 */
using UnityEngine;

public interface IMachineSyncClient
{
    void ReceiveData(BitStream stream);
}
