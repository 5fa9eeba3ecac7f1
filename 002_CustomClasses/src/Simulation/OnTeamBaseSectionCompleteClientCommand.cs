/*
 * Reports one completed base section for the injected team; unlike the initialise command, it
 * never signals the final section.
 */
namespace Simulation
{
    using Svelto.Command;
    using Svelto.IoC;

    internal sealed class OnTeamBaseSectionCompleteClientCommand : ICommand, IInjectableCommand
    {
        private TeamBaseStateDependency _dependency;

        [Inject]
        public TeamBaseProgressDispatcher teamBaseProgressDispatcher { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            // Returning this lets the caller chain Execute straight after Inject.
            this._dependency = dependency as TeamBaseStateDependency;
            return this;
        }

        public void Execute()
        {
            this.teamBaseProgressDispatcher.OnSectionComplete(this._dependency.team);
        }
    }
}
