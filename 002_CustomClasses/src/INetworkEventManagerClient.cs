/*
 * Binds NetworkEvent values to ICommand handlers, sends dependencies to the server (Reliable
 * unless the caller says otherwise), and receives raw event bytes.
 */
using NetworkEvents;
using Riptide;
using Svelto.Command;

internal interface INetworkEventManagerClient
{
    void RegisterEvent(NetworkEvent type, ICommand command);
    void RegisterEvent<T>(NetworkEvent type, ICommand command) where T : NetworkDependency;
    void SendEventToServer(NetworkEvent type, NetworkDependency dependency, MessageSendMode sendMode = MessageSendMode.Reliable);
    void ReceiveEvent<T>(NetworkEvent type, T player, byte[] data);
}
