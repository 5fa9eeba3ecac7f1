/*
 * Answers a ping request by sending a SetClientPing event unreliably to the server with the
 * RequestPingDependency set by Inject.
 */
using Riptide;
using Svelto.Command;
using Svelto.IoC;

internal sealed class RespondToPingRequestClientCommand: ICommand, IInjectableCommand
{
    [Inject(true)]
    public INetworkEventManagerClient networkEventManagerClient { private get; set; }

    private RequestPingDependency _dependnecy;

    public ICommand Inject<T>(T dependency)
    {
        // Any other dependency type becomes null here.
        _dependnecy = dependency as RequestPingDependency;
        return this;
    }

    public void Execute()
    {
        networkEventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.SetClientPing, _dependnecy, MessageSendMode.Unreliable);
    }
}
