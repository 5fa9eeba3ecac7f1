/*
 * Requests a spawn point from the server. It builds a SpawnPointRequestDependency from the local
 * player name and the megaseat flag of the machine preloaded for that name at index 0, then sends
 * it reliably.
 */
using Riptide;
using Svelto.Command;
using Svelto.IoC;

internal sealed class RequestSpawnPointCommand : ICommand
{
    [Inject(true)]
    public INetworkEventManagerClient networkEventManagerClient { private get; set; }

    [Inject(true)]
    public ICommandFactory commandFactory
    {
        private get; set;
    }

    [Inject(true)]
    public MachinePreloader machinePreloader
    {
        private get; set;
    }

    public void Execute()
    {
        string name = LobbyClientUnity.PlayerName;

        // Requires a machine to have been preloaded for this player name at index 0, since its
        // hasMegaseat flag is read directly.
        PreloadedMachine preloadedMachine = machinePreloader.GetPreloadedMachine(name, 0);

        SpawnPointRequestDependency bulletDependency = new SpawnPointRequestDependency(name, preloadedMachine.hasMegaseat);

        networkEventManagerClient.SendEventToServer (
            NetworkEvents.NetworkEvent.RequestSpawnPoint,
            bulletDependency,
            MessageSendMode.Reliable);
    }
}
