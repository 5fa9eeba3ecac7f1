using Svelto.Context;
using Svelto.IoC;

/// <summary>
/// Counts a kill for the shooter each time another robot kills a robot in a single-player battle.
/// </summary>
internal sealed class KillTrackerSingleplayer : IKillTracker, IInitialize, IWaitForFrameworkDestruction
{
	[Inject(true)] internal DestructionReporter destructionReporter { private get; set; }
	[Inject(true)] internal PlayerKillsContainer playerKillsContainer { private get; set; }

	public void OnDependenciesInjected()
	{
		destructionReporter.OnMachineKilled += HandleOnMachineKilled;
	}

	public void OnFrameworkDestroyed()
	{
		destructionReporter.OnMachineKilled -= HandleOnMachineKilled;
	}

	void HandleOnMachineKilled(int ownerId, int shooterId)
	{
		if (shooterId < 0 || shooterId == ownerId)
			return;

		playerKillsContainer.RegisterPlayerKills(shooterId, playerKillsContainer.GetPlayerKills(shooterId) + 1);
	}
}
