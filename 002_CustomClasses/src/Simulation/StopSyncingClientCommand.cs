using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// The server stops sending a player's machine motion, so that player's machine updaters are
    /// dropped.
    /// </summary>
    internal sealed class StopSyncingClientCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        public MachineTimeManager machineTimeManager { private get; set; }

        private PlayerIdDependency _dependency;

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as PlayerIdDependency;
            return this;
        }

        public void Execute()
        {
            machineTimeManager.UnregisterUpdater(_dependency.owner);
        }
    }
}
