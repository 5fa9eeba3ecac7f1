using Svelto.Command;
using Svelto.IoC;

/// <summary>
/// Sends the local rail gun's charge state to the server for the other players.
/// </summary>
internal sealed class BroadcastRailGunStateClientCommand : ICommand, IInjectableCommand
{
    private RailGunChargeStateDependency _dependency;

    [Inject(true)]
    public INetworkEventManagerClient eventManagerClient { private get; set; }

    public ICommand Inject<T>(T dependency)
    {
        _dependency = dependency as RailGunChargeStateDependency;
        return this;
    }

    public void Execute()
    {
        eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.RailGunState, _dependency);
    }
}
