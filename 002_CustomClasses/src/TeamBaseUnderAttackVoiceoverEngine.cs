using Framework.ES;
using Simulation;
using Svelto.Command;
using Svelto.Context;
using Svelto.IoC;

/// <summary>
/// Plays an under-attack voice line when the enemy starts capturing the local team's base, at
/// most once every 30 s.
/// </summary>
sealed class TeamBaseUnderAttackVoiceoverEngine : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization, IEngine
{
    [Inject(true)]
    public TeamBaseProgressDispatcher teamBaseProgressDispatcher { private get; set; }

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
        teamBaseProgressDispatcher.onCaptureStarted += HandleOnCaptureStarted;
    }

    public void OnFrameworkDestroyed()
    {
        teamBaseProgressDispatcher.onCaptureStarted -= HandleOnCaptureStarted;
    }

    void HandleOnCaptureStarted(int team)
    {
        if (!teamsContainer.IsMyTeam(team))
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
