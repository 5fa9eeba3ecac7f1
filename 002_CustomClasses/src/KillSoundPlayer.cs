using Svelto.Context;
using Svelto.IoC;

/// <summary>
/// Plays the kill sound when the local player destroys another robot.
/// </summary>
internal sealed class KillSoundPlayer : IInitialize, IWaitForFrameworkDestruction
{
	const string KILL_SOUND = "KUB_DEMO_fabric_GUI_EnemyKilled";

	[Inject(true)] internal DestructionReporter destructionReporter { private get; set; }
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
		if (ownerId != shooterId && playerTeamsContainer.IsMe(shooterId, TargetType.Player))
			Fabric.EventManager.Instance.PostEvent(KILL_SOUND);
	}
}
