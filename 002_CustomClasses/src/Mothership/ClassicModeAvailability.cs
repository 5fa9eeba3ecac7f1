/*
 * Decides whether classic mode can be entered and raises events when the inputs behind that
 * decision change. Changes to the robot tier and to used CPU both start a new megabot status
 * query. Platoon membership is fetched at start, then refreshed by a social event or by
 * PlatoonUpdate. A cooldown timer advanced by Tick gates megabot robots. GetBattleAvailability
 * reads the cached flags rather than querying again.
 */
using System;
using PlayerIOClient;
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using SocialServiceLayer;
using Framework.Tick;

namespace Mothership
{
	internal sealed class ClassicModeAvailability : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization, ITickable
	{
		[Inject(true)]
		public IRobotTier robotTier { private get; set; }

		[Inject(true)]
		internal ICPUPower cpuPower { private get; set; }

		[Inject(true)]
		internal ISocialEventHandlerFactory socialEventHandlerFactory { private get; set; }

		[Inject(true)]
		internal ISocialRequestFactory socialRequestFactory { private get; set; }

		public event Action onTierLockChanged = delegate
		{
		};

		public event Action onCpuLockChanged = delegate
		{
		};

		public event Action onPlatoonTierChanged = delegate
		{
		};

		public void RegisterOnModeChanged(Action onModeChanged)
		{
			this._cooldownTimer.onModeChanged += onModeChanged;
		}

		public void RegisterOnSecondsChanged(Action<int> onSecondsChanged)
		{
			this._cooldownTimer.onSecondsChanged += onSecondsChanged;
		}

		public void UnregisterOnModeChanged(Action onModeChanged)
		{
			this._cooldownTimer.onModeChanged -= onModeChanged;
		}

		public void UnregisterOnSecondsChanged(Action<int> onSecondsChanged)
		{
			this._cooldownTimer.onSecondsChanged -= onSecondsChanged;
		}

		public void OnFrameworkInitialized()
		{
			this.robotTier.RegisterOnRobotTierChanged(new Action<uint>(this.OnTierChanged));
			// Used CPU feeds the megabot CPU status, so each change in usage requests that status
			// again.
			this.cpuPower.RegisterOnUsedCPUChanged(new Action<uint>(this.OnCpuChanged));
			PlayerIOComms.Instance.CreateJoinSocialEventRoom(new Action<Connection>(this.OnEventWrapperCreated), delegate(PlayerIOError error)
			{
				this.OnFailedToConnectToSocial(new Exception(error.ToString()));
			}, 0, 0);
			this.socialRequestFactory.Create<IGetPlatoonDataRequest>().SetAnswer(new ServiceAnswer<Platoon>(new Action<Platoon>(this.OnGetPlatoonData), new Action<ServiceBehaviour>(ErrorWindow.ShowStandardErrorWindow))).Execute();
		}

		public void OnFrameworkDestroyed()
		{
			this.robotTier.UnregisterOnRobotTierChanged(new Action<uint>(this.OnTierChanged));
			// Equal delegates, with the same target and method, match, so these calls remove the
			// handlers added at initialization.
			this.cpuPower.UnregisterOnUsedCPUChanged(new Action<uint>(this.OnCpuChanged));
			if (PlayerIOComms.Instance != null)
			{
				PlayerIOComms.Instance.RemoveMessageEventHandler(SocialEventCode.PlatoonTierChanged);
			}
		}

		public void SetCooldownTime(float cooldownTime)
		{
			this._cooldownTimer.StartCounting(cooldownTime);
		}

		public GameModeAvailabilityState GetBattleAvailability()
		{
			// Cooldown and CPU locks apply only to megabot-tier robots; other robots go straight
			// to the platoon check. A megabot robot still cooling down reports CooldownLocked even
			// if its CPU also fails.
			if (this._isMegabotTier)
			{
				if (!this._cooldownTimer.IsCooldownFinished())
				{
					return GameModeAvailabilityState.CooldownLocked;
				}
				if (!this._isMegabotCpu)
				{
					return GameModeAvailabilityState.CpuLocked;
				}
			}
			// Inside a platoon, the robot's tier must equal the platoon's tier.
			if (this._isInPlatoon && this.robotTier.currentTier != this._platoonTier)
			{
				return GameModeAvailabilityState.PlatoonLocked;
			}
			return GameModeAvailabilityState.Enabled;
		}

		public void Tick(float deltaTime)
		{
			this._cooldownTimer.Tick(deltaTime);
		}

		private void OnFailedToConnectToSocial(Exception e)
		{
			ErrorWindow.ShowErrorWindow(new GenericErrorData("Robocloud Error", e.Message));
		}

		private void OnGetPlatoonData(Platoon platoon)
		{
			if (platoon.isInPlatoon)
			{
				this.SetPlatoonData(true, platoon.tier);
			}
			else
			{
				this.SetPlatoonData(false, 0U);
			}
		}

		private void OnEventWrapperCreated(Connection conn)
		{
			PlayerIOComms.Instance.AddMessageEventHandler<uint>(SocialEventCode.PlatoonTierChanged, this.socialEventHandlerFactory.Create<PlatoonTierChangedEventListener, uint>(new Action<uint>(this.OnPlatoonTierChanged)));
		}

		private void UpdateTierLocked()
		{
			// The status arrives through a callback. Each flag raises its own event only when it
			// changes, so one answer can fire no event, one event or both.
			this.robotTier.GetMegabotBattleStatus(delegate(bool isMegabotTier, bool isMegabotCpu)
			{
				if (isMegabotTier != this._isMegabotTier)
				{
					this._isMegabotTier = isMegabotTier;
					this.onTierLockChanged();
				}
				if (isMegabotCpu != this._isMegabotCpu)
				{
					this._isMegabotCpu = isMegabotCpu;
					this.onCpuLockChanged();
				}
			});
		}

		private void OnTierChanged(uint tier)
		{
			this.UpdateTierLocked();
		}

		private void OnCpuChanged(uint cpu)
		{
			this.UpdateTierLocked();
		}

		public void PlatoonUpdate(Platoon platoon)
		{
			this.SetPlatoonData(platoon.isInPlatoon, platoon.tier);
		}

		private void OnPlatoonTierChanged(uint tier)
		{
			// A tier-change message implies membership, so the flag is set to true.
			this.SetPlatoonData(true, tier);
		}

		private void SetPlatoonData(bool isInPlatoon, uint tier)
		{
			this._isInPlatoon = isInPlatoon;
			this._platoonTier = tier;
			this.onPlatoonTierChanged();
		}

		private BattleCooldownTimer _cooldownTimer = new BattleCooldownTimer();

		private bool _isMegabotTier;

		private bool _isMegabotCpu;

		private bool _isInPlatoon;

		private uint _platoonTier;
	}
}
