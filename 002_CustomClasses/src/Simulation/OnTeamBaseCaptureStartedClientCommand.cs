/*
 * Reports to the progress dispatcher that capture of the injected team's base has started, once
 * per Execute.
 */
namespace Simulation
{
    using Svelto.Command;
    using Svelto.IoC;

    internal sealed class OnTeamBaseCaptureStartedClientCommand : ICommand, IInjectableCommand
    {
        private TeamBaseStateDependency _dependency;

        [Inject]
        public TeamBaseProgressDispatcher teamBaseProgressDispatcher { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            // Inject must run before Execute, because Execute reads the team stored here.
            this._dependency = dependency as TeamBaseStateDependency;
            return this;
        }

        public void Execute()
        {
            this.teamBaseProgressDispatcher.OnCaptureStarted(this._dependency.team);
        }
    }
}
