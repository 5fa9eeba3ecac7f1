using NetworkEvents;
using Svelto.Command;
using Svelto.IoC;

namespace CustomClasses.Simulation
{
    /// <summary>
    /// Asks the server to heal the cubes the repair zone has healed on the local robot; the
    /// server answers with the healed cubes to apply.
    /// </summary>
    internal sealed class HealPlayerCubesInRepairZoneCommand : ICommand, IInjectableCommand
    {
        [Inject(true)] internal INetworkEventManagerClient networkEventManager { private get; set; }

        HealedCubesDependency _dependency;

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as HealedCubesDependency;
            return this;
        }

        public void Execute()
        {
            networkEventManager.SendEventToServer(NetworkEvent.RepairZoneHealRequest, _dependency);
        }
    }
}
