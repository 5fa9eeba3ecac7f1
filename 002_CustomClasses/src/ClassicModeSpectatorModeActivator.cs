using Simulation;
using Svelto.IoC;

/// <summary>
/// Classic mode has no respawns: once the local robot is killed it spectates for the rest of the
/// match, and when the robot it watches is killed it follows that robot's killer.
/// </summary>
internal sealed class ClassicModeSpectatorModeActivator : SpectatorModeActivator
{
	[Inject(true)] internal SpectateTarget watchedTarget { private get; set; }

	bool _isSpectating;

	public ClassicModeSpectatorModeActivator()
	{
		Register((killerId, enabled) => _isSpectating = enabled);
	}

	protected override void HandleOnMachineKilled(int ownerId, int shooterId)
	{
		if (_isSpectating && ownerId == watchedTarget.spectatedPlayerId)
		{
			watchedTarget.SetTarget(shooterId);
			SetSpectating(shooterId, true);
			return;
		}

		base.HandleOnMachineKilled(ownerId, shooterId);
	}
}
