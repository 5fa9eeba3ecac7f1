using Svelto.Command;
using Svelto.IoC;

/// <summary>
/// Loads the multiplayer planet named in the dependency with its match settings.
/// </summary>
internal sealed class SwitchToMultiplayerPlanetCommand : ICommand
{
    [Inject(true)]
    internal WorldSwitching worldSwitching { private get; set; }

    SwitchWorldDependency _dependency;

    public SwitchToMultiplayerPlanetCommand(SwitchWorldDependency dependency)
    {
        _dependency = dependency;
    }

    public void Execute()
    {
        TaskRunner.Instance.Run(worldSwitching.SwitchToPlanet(_dependency));
    }
}
