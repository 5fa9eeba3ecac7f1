/*
 * Forwards a confirmed kill, the requesting and awarded player ids, to the battle event stream
 * manager.
 */
using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    sealed class KillConfirmedClientCommand : ICommand, IInjectableCommand
    {
        private KillConfirmedClientCommandDependency _dependency;

        [Inject(true)]
        internal BattleEventStreamManager battleEventStreamManager
        {
            private get;
            set;
        }

        public ICommand Inject<T>(T dependency)
        {
            // A dependency of another type becomes null here, and Execute then throws.
            _dependency = dependency as KillConfirmedClientCommandDependency;
            return this;
        }

        public void Execute()
        {
            battleEventStreamManager.PlayerWasKilledBy(_dependency.requestingPlayerId, _dependency.awardedPlayerId);
        }
    }
}
