/*
 * Passes the player-id dependency, stored by Inject before Execute, to the domination manager's
 * network-message handler.
 */
using CustomClasses;
using Svelto.Command;
using Svelto.IoC;

namespace Simulation.Network
{
    sealed class DominationStateChangeClientCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        public DominationManager dominationManager { private get; set; }

        PlayerIdDependency _dependency;

        public ICommand Inject<T>(T dependency)
        {
            // Any other dependency type becomes null here and is forwarded as null.
            _dependency = dependency as PlayerIdDependency;
            return this;
        }

        public void Execute()
        {
            dominationManager.OnNetworkMessage(_dependency);
        }
    }
}
