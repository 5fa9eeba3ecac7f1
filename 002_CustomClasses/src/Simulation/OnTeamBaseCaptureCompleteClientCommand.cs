/*
 * Passes a base capture-complete event to the progress dispatcher as a final section completion
 * for the injected team.
 */
namespace Simulation
{
    using Svelto.Command;
    using Svelto.IoC;

    internal sealed class OnTeamBaseCaptureCompleteClientCommand : ICommand, IInjectableCommand
    {
        private TeamBaseStateDependency _dependency;

        [Inject]
        public TeamBaseProgressDispatcher teamBaseProgressDispatcher { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            // The dependency is read with an as cast, so Inject must come before Execute.
            this._dependency = dependency as TeamBaseStateDependency;
            return this;
        }

        public void Execute()
        {
            this.teamBaseProgressDispatcher.OnFinalSectionComplete(this._dependency.team);
        }
    }
}
