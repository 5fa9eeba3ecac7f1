/*
 * Asks the server for the fusion tower model by sending a reliable RequestFusionTowerModel event
 * with an empty base NetworkDependency payload.
 */
using Riptide;
using Svelto.Command;
using Svelto.IoC;

internal sealed class RequestFusionTowerClientCommand : ICommand
{
    [Inject(true)]
    public INetworkEventManagerClient networkEventManagerClient
    {
        private get; set;
    }

    public void Execute()
    {
        networkEventManagerClient.SendEventToServer(
            NetworkEvents.NetworkEvent.RequestFusionTowerModel,
            new NetworkEvents.NetworkDependency(),
            MessageSendMode.Reliable);
    }
}
