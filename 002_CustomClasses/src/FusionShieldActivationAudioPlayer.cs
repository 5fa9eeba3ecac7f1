using Simulation;
using Svelto.Context;
using Svelto.IoC;

/// <summary>
/// Plays a sound when the fusion shield of the local player's team goes up or down.
/// </summary>
internal sealed class FusionShieldActivationAudioPlayer : IInitialize, IWaitForFrameworkDestruction
{
	const string SHIELD_UP = "FusionShield_Activate";
	const string SHIELD_DOWN = "FusionShield_Deactivate";

	[Inject(true)] internal FusionShieldsObserver shieldsObserver { private get; set; }
	[Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

	public void OnDependenciesInjected()
	{
		shieldsObserver.RegisterShieldEnabled(HandleOnShieldEnabled);
	}

	public void OnFrameworkDestroyed()
	{
		shieldsObserver.UnregisterShieldEnabled(HandleOnShieldEnabled);
	}

	void HandleOnShieldEnabled(int teamId, bool enabled)
	{
		if (playerTeamsContainer.IsMyTeam(teamId))
			Fabric.EventManager.Instance.PostEvent(enabled ? SHIELD_UP : SHIELD_DOWN);
	}
}
