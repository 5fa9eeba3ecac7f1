/*
 * Asks the server for the team base model by sending a reliable RequestTeamBaseModel event with an
 * empty base NetworkDependency payload.
 */
using Riptide;
using Svelto.Command;
using Svelto.IoC;

internal sealed class RequestTeamBaseClientCommand : ICommand
{
    [Inject(true)]
    public INetworkEventManagerClient networkEventManagerClient
    {
        private get; set;
    }

    public void Execute()
    {
        networkEventManagerClient.SendEventToServer(
            NetworkEvents.NetworkEvent.RequestTeamBaseModel,
            new NetworkEvents.NetworkDependency(),
            MessageSendMode.Reliable);
    }
}
