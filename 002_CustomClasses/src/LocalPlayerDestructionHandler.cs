using Svelto.Context;
using Svelto.IoC;

/// <summary>
/// Marks the local robot dead once it has been shot to pieces.
/// </summary>
internal sealed class LocalPlayerDestructionHandler : IInitialize, IWaitForFrameworkDestruction
{
	[Inject(true)] internal DestructionReporter destructionReporter { private get; set; }
	[Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
	[Inject(true)] internal LivePlayersContainer livePlayersContainer { private get; set; }

	public void OnDependenciesInjected()
	{
		destructionReporter.OnLocalPlayerCubesDestroyed += HandleOnLocalPlayerCubesDestroyed;
	}

	public void OnFrameworkDestroyed()
	{
		destructionReporter.OnLocalPlayerCubesDestroyed -= HandleOnLocalPlayerCubesDestroyed;
	}

	void HandleOnLocalPlayerCubesDestroyed(int shooterId, Svelto.DataStructures.FasterList<InstantiatedCube> cubes, bool isMachineDestroyed)
	{
		if (isMachineDestroyed)
			livePlayersContainer.MarkAsDead(TargetType.Player, playerTeamsContainer.localPlayerId);
	}
}
