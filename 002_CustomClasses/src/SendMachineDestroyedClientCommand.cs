/*
 * Command that reliably sends a MachineDestroyed event to the server with an empty dependency as
 * the payload.
 */
using Riptide;
using Svelto.Command;
using Svelto.IoC;

internal class SendMachineDestroyedClientCommand : ICommand
{
    [Inject]
    internal INetworkEventManagerClient networkEventManagerClient { private get; set; }

    public void Execute()
    {
        networkEventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.MachineDestroyed, new NetworkEvents.NetworkDependency(), MessageSendMode.Reliable);
    }
}
