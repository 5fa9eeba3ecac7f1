/*
 * Hands a Unity networking BitStream over for outgoing data.
 */
using UnityEngine;

public interface IMachineSyncServer
{
    void SendData(BitStream stream);
}
