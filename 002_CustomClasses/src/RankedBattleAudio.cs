using Svelto.Context;
using Svelto.IoC;

/// <summary>
/// Counts the last COUNTDOWN_SECONDS down aloud before the lobby's ranked period begins.
/// </summary>
internal sealed class RankedBattleAudio : IInitialize, IWaitForFrameworkDestruction
{
	const int COUNTDOWN_SECONDS = 5;

	[Inject(true)]
	internal RankedBattleTimerLobby rankedBattleTimer { private get; set; }

	public void OnDependenciesInjected()
	{
		rankedBattleTimer.onSecondsChanged += HandleOnSecondsChanged;
	}

	public void OnFrameworkDestroyed()
	{
		rankedBattleTimer.onSecondsChanged -= HandleOnSecondsChanged;
	}

	void HandleOnSecondsChanged(int secondsLeft)
	{
		if (rankedBattleTimer.IsBattleRanked() || secondsLeft > COUNTDOWN_SECONDS)
			return;

		Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.LobbyCountdownLoud));
	}
}
