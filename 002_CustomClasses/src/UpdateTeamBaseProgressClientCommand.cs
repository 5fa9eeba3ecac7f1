/*
 * When executed, passes the injected team base state's team and current progress to the team base
 * progress dispatcher; Inject must run before Execute.
 */
using Svelto.Command;
using Svelto.IoC;
using Simulation;

sealed class UpdateTeamBaseProgressClientCommand : ICommand, IInjectableCommand
{
    TeamBaseStateDependency _dependency;

    [Inject(true)]
    public TeamBaseProgressDispatcher teamBaseProgressDispatcher { private get; set; }

    public ICommand Inject<T>(T dependency)
    {
        _dependency = dependency as TeamBaseStateDependency;

        return this;
    }

    public void Execute()
    {
        teamBaseProgressDispatcher.OnBaseProgressChanged(_dependency.team, _dependency.currentProgress);
    }
}
