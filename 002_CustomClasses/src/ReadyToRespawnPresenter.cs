using Simulation;
using Svelto.Command;
using Svelto.IoC;

/// <summary>
/// Asks the server for a respawn point once the local player is ready to respawn.
/// </summary>
internal sealed class ReadyToRespawnPresenter
{
    [Inject(true)]
    internal ICommandFactory commandFactory { private get; set; }

    public void RequestRespawn()
    {
        commandFactory.Build<RequestRespawnPointClientCommand>().Execute();
    }
}
