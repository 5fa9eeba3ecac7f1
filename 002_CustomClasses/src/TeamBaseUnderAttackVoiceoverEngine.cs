using Framework.ES;
using Svelto.Command;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;

/// <summary>
/// Plays an under-attack voice line when the local team's base is damaged, at most once every
/// 30 s.
/// </summary>
sealed class TeamBaseUnderAttackVoiceoverEngine : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization, IEngine
{
    [Inject(true)]
    public DestructionReporter destructionReporter { private get; set; }

    [Inject(true)]
    public PlayerTeamsContainer teamsContainer { private get; set; }

    [Inject(true)]
    public ICommandFactory commandFactory { private get; set; }

    const float TIME_WITHOUT_REPLAY = 30f;
    const string UNDER_ATTACK_VO = "TeamBaseUnderAttackVO";

    float _lastVOTime;

    public System.Type[] AcceptedComponents()
    {
        return new System.Type[0];
    }

    public void Add(IComponent component)
    { }

    public void Remove(IComponent component)
    { }

    public void OnFrameworkInitialized()
    {
        destructionReporter.OnTeamBaseCubesDamaged += HandleOnTeamBaseDamaged;
    }

    public void OnFrameworkDestroyed()
    {
        destructionReporter.OnTeamBaseCubesDamaged -= HandleOnTeamBaseDamaged;
    }

    void HandleOnTeamBaseDamaged(int shooterId, int baseId, FasterList<InstantiatedCube> damagedCubes)
    {
        if (shooterId == -1 || !teamsContainer.IsOnMyTeam(TargetType.TeamBase, baseId))
            return;

        if (TimeC.timeSinceLevelLoad - _lastVOTime > TIME_WITHOUT_REPLAY)
        {
            _lastVOTime = TimeC.timeSinceLevelLoad;
            commandFactory.Execute<PlayVOCommand>((cmd) =>
            {
                cmd.InjectAudioEvent(UNDER_ATTACK_VO);
            });
        }
    }
}
