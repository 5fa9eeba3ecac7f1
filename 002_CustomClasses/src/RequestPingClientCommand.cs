/*
 * Sends a GetClientPings event to the server unreliably, carrying the RequestPingDependency passed
 * to Inject, so Inject has to run before Execute.
 */
using Riptide;
using Svelto.Command;
using Svelto.IoC;

internal sealed class RequestPingClientCommand: ICommand, IInjectableCommand
{
    [Inject(true)]
    public INetworkEventManagerClient networkEventmanagerClient { private get; set; }

    private RequestPingDependency _dependency;

    public void Execute()
    {
        networkEventmanagerClient.SendEventToServer(
            NetworkEvents.NetworkEvent.GetClientPings,
            _dependency,
            MessageSendMode.Unreliable);
    }

    public ICommand Inject<T>(T dependency)
    {
        // The as cast gives null for any other dependency type; returning this lets callers chain
        // Execute.
        _dependency = dependency as RequestPingDependency;
        return this;
    }
}
