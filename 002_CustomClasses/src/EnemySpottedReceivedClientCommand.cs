/*
 * Client command that passes the owner id from its PlayerIdDependency to the spot manager. Inject
 * must be called before Execute, and a dependency of another type leaves the field null.
 */
using Simulation;
using Svelto.Command;
internal sealed class EnemySpottedReceivedClientCommand : ICommand, IInjectableCommand
{
#pragma warning disable 0649
    [Svelto.IoC.Inject(true)]
    public ISpotManager spotManager
    {
        private get;
        set;
    }
#pragma warning restore 0649

    public ICommand Inject<T>(T dependency)
    {
        _dependency = dependency as PlayerIdDependency;

        return this;
    }

    public void Execute()
    {
        spotManager.RemoteEnemySpottedReceived(_dependency.owner);
    }

    private PlayerIdDependency _dependency;
}
