using Svelto.Context;
using Svelto.IoC;

/// <summary>
/// Counts a kill for the shooter each time a robot of the other team is killed in a multiplayer
/// battle; self-destructs and team kills do not count.
/// </summary>
internal sealed class KillTracker : IKillTracker, IInitialize, IWaitForFrameworkDestruction
{
	[Inject(true)] internal DestructionReporter destructionReporter { private get; set; }
	[Inject(true)] internal PlayerKillsContainer playerKillsContainer { private get; set; }
	[Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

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
		if (shooterId < 0 || shooterId == ownerId || playerTeamsContainer.ArePlayersOnTheSameTeam(TargetType.Player, ownerId, shooterId))
			return;

		playerKillsContainer.RegisterPlayerKills(shooterId, playerKillsContainer.GetPlayerKills(shooterId) + 1);
	}
}
