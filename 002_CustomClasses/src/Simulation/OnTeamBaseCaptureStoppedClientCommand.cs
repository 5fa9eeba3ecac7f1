/*
 * Tells the progress dispatcher that capture of the injected team's base has stopped.
 */
namespace Simulation
{
    using Svelto.Command;
    using Svelto.IoC;

    internal sealed class OnTeamBaseCaptureStoppedClientCommand : ICommand, IInjectableCommand
    {
        private TeamBaseStateDependency _dependency;

        [Inject]
        public TeamBaseProgressDispatcher teamBaseProgressDispatcher { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            // If the dependency is of another type, the as cast leaves this field null.
            this._dependency = dependency as TeamBaseStateDependency;
            return this;
        }

        public void Execute()
        {
            this.teamBaseProgressDispatcher.OnCaptureStopped(this._dependency.team);
        }
    }
}
