using System;
using Framework.Tick;
using Mothership;
using Svelto.Context;
using Svelto.IoC;

/// <summary>
/// Decides whether mega boss battles are open: they need a megabot, a platoon all on the same
/// tier, and the mode's cooldown to be over.
/// </summary>
internal sealed class MegabossBattleAvailability : IWaitForFrameworkInitialization, IWaitForFrameworkDestruction, ITickable
{
	readonly BattleCooldownTimer _cooldownTimer = new BattleCooldownTimer();
	bool _isTierUnlocked;
	bool _isInPlatoon;
	uint _platoonTier;

	[Inject(true)]
	public IRobotTier robotTier { private get; set; }

	public event Action onTierLockChanged = delegate { };
	public event Action onPlatoonTierChanged = delegate { };

	public void RegisterOnModeChanged(Action onModeChanged)
	{
		_cooldownTimer.onModeChanged += onModeChanged;
	}

	public void RegisterOnSecondsChanged(Action<int> onSecondsChanged)
	{
		_cooldownTimer.onSecondsChanged += onSecondsChanged;
	}

	public void UnregisterOnModeChanged(Action onModeChanged)
	{
		_cooldownTimer.onModeChanged -= onModeChanged;
	}

	public void UnregisterOnSecondsChanged(Action<int> onSecondsChanged)
	{
		_cooldownTimer.onSecondsChanged -= onSecondsChanged;
	}

	public void OnFrameworkInitialized()
	{
		robotTier.RegisterOnRobotTierChanged(OnTierChanged);
		UpdateTierLocked();
	}

	public void OnFrameworkDestroyed()
	{
		robotTier.UnregisterOnRobotTierChanged(OnTierChanged);
	}

	public void SetCooldownTime(float cooldownTime)
	{
		_cooldownTimer.StartCounting(cooldownTime);
	}

	public void PlatoonUpdate(Platoon platoon)
	{
		_isInPlatoon = platoon.isInPlatoon;
		_platoonTier = platoon.tier;
		onPlatoonTierChanged();
	}

	/// <summary>
	/// A platoon tier mismatch is reported first, then the tier lock, then the cooldown.
	/// </summary>
	public GameModeAvailabilityState GetBattleAvailability()
	{
		if (_isInPlatoon && robotTier.currentTier != _platoonTier)
			return GameModeAvailabilityState.PlatoonLocked;
		if (!_isTierUnlocked)
			return GameModeAvailabilityState.TierLocked;
		if (!_cooldownTimer.IsCooldownFinished())
			return GameModeAvailabilityState.CooldownLocked;
		return GameModeAvailabilityState.Enabled;
	}

	public void Tick(float deltaSec)
	{
		_cooldownTimer.Tick(deltaSec);
	}

	void OnTierChanged(uint tier)
	{
		UpdateTierLocked();
	}

	void UpdateTierLocked()
	{
		robotTier.IsMegabot(robotTier.currentTier, UpdateTierLocked);
	}

	void UpdateTierLocked(bool isMegabot)
	{
		if (isMegabot != _isTierUnlocked)
		{
			_isTierUnlocked = isMegabot;
			onTierLockChanged();
		}
	}
}
