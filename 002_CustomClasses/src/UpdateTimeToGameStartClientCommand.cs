/*
 * Given a GameTimeDependency, sets the lobby countdown to the received time and submits the
 * network time as received, with no round trip correction.
 */
using Svelto.Command;
using Svelto.IoC;
using Simulation;

sealed class UpdateTimeToGameStartClientCommand : ICommand, IInjectableCommand
{
    GameTimeDependency _dependency;

    [Inject(true)]
    public LobbyGameStartPresenter lobbyGameStartPresenter { private get; set; }

    [Inject(true)]
    public NetworkTime netTime { private get; set; }

    public ICommand Inject<T>(T dependency)
    {
        _dependency = dependency as GameTimeDependency;

        return this;
    }

    public void Execute()
    {
        lobbyGameStartPresenter.SetTimer(_dependency.time);
        netTime.Submit(_dependency.netTime);
    }
}
