/*
 * Command that sends a healed-cubes dependency to the server as a FusionShieldHeal event with
 * unreliable delivery. Inject must run before Execute so the payload is set.
 */
using Riptide;
using Svelto.Command;
using Svelto.IoC;
using NetworkEvents;

namespace Simulation
{
    internal sealed class HealPlayerCubesInFusionShieldCommand : ICommand, IInjectableCommand
    {
        private HealedCubesDependency _dependency;

        [Inject(true)]
        public INetworkEventManagerClient networkEventManager { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            // A dependency of any other type leaves the payload null.
            _dependency = dependency as HealedCubesDependency;
            return this;
        }

        public void Execute()
        {
            networkEventManager.SendEventToServer(NetworkEvent.FusionShieldHeal, _dependency, MessageSendMode.Unreliable);
        }
    }
}
