/*
 * Brings a team base's client display up to a given capture progress: it reports the progress,
 * then replays the section completions. Inject must be called with a TeamBaseStateDependency
 * before Execute.
 */
namespace Simulation
{
    using Svelto.Command;
    using Svelto.IoC;

    internal sealed class InitialiseTeamBaseClientCommand : ICommand, IInjectableCommand
    {
        private TeamBaseStateDependency _dependency;

        [Inject]
        public TeamBaseProgressDispatcher teamBaseProgressDispatcher { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            this._dependency = dependency as TeamBaseStateDependency;
            return this;
        }

        public void Execute()
        {
            this.teamBaseProgressDispatcher.OnBaseProgressChanged(this._dependency.team, this._dependency.currentProgress);
            int num = (int)this._dependency.currentProgress;
            // With a progress of 3 the loop fires OnSectionComplete for 1 and 2, then
            // OnFinalSectionComplete for 3, and a value below 1 fires none.
            for (int i = 1; i <= num; i++)
            {
                if (i == num)
                {
                    this.teamBaseProgressDispatcher.OnFinalSectionComplete(this._dependency.team);
                }
                else
                {
                    this.teamBaseProgressDispatcher.OnSectionComplete(this._dependency.team);
                }
            }
        }
    }
}
