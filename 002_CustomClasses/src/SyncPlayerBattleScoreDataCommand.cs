/*
 * Takes a batch of per-player battle score dependencies and passes each, in array order, to the
 * injected score screen controller.
 */
using Svelto.Command;
using CustomClasses.UI;
using Svelto.IoC;

#pragma warning disable CS0649

internal sealed class SyncPlayerBattleScoreDataCommand : ICommand, IInjectableCommand
{
    private SyncManyPlayerBattleScoreDataDependency _dependency;

#pragma warning disable CS0626
    [Inject(true)]
    private BattleScoreScreenController _scoreController { get; set; }
#pragma warning restore CS0626

    public ICommand Inject<T>(T dependency)
    {
        // The as-cast turns a dependency of any other type into null, so Inject must receive a
        // SyncManyPlayerBattleScoreDataDependency.
        _dependency = dependency as SyncManyPlayerBattleScoreDataDependency;
        return this;
    }

    public void Execute()
    {
        for (int i = 0, iLen = _dependency.dependencies.Length; i < iLen; i++)
        {
            _scoreController.UpdateDependency(_dependency.dependencies[i]);
        }
    }
}
