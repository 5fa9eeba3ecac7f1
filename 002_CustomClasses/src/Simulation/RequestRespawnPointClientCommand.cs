/*
 * Client command that asks the server for a respawn point. When a local respawn sync is injected,
 * it is told about the request first.
 */
using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    sealed class RequestRespawnPointClientCommand : ICommand
    {
        #region Injections

        [Inject(true)] internal INetworkEventManagerClient networkEventManagerClient { private get;
            set; }

        [Inject(true)] internal CustomClasses.LocalPlayerRespawnSync respawnSync { private get; set; }

        #endregion

        public void Execute()
        {
            if (respawnSync != null)
            {
                respawnSync.OnRespawnRequested();
            }
            // The event carries an empty dependency, so the request is identified by the event
            // type alone.
            networkEventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.RequestRespawnPoint,
                new NetworkEvents.NetworkDependency());
        }
    }
}
