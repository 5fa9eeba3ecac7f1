/*
 * Decides whether the challenge battle mode can be entered and notifies listeners when an input
 * changes. The inputs are the robot tier checked against a minimum tier and a megabot test,
 * platoon membership and tier, a cooldown timer advanced by Tick, and the ranked-battle state.
 * Platoon data is fetched once at start, then updated by a social event or by PlatoonUpdate.
 * GetBattleAvailability combines these inputs into one state.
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
	internal sealed class ChallengeBattleAvailability : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization, ITickable
	{
		[Inject(true)]
		public IRobotTier robotTier { private get; set; }

		[Inject(true)]
		internal RankedBattleTimerLobby rankedBattleTimerLobby { private get; set; }

		[Inject(true)]
		internal ISocialEventHandlerFactory socialEventHandlerFactory { private get; set; }

		[Inject(true)]
		internal ISocialRequestFactory socialRequestFactory { private get; set; }

		/// <summary>
		/// Both events start empty so they can fire without null checks; they carry no data, so
		/// listeners call GetBattleAvailability again.
		/// </summary>
		public event Action onTierLockChanged = delegate
		{
		};

		public event Action onPlatoonTierChanged = delegate
		{
		};

		/// <summary>
		/// These four methods only forward subscriptions to the cooldown timer's own events.
		/// </summary>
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

		public bool GetIsTierUnlocked()
		{
			return this._isTierUnlocked;
		}

		public void OnFrameworkInitialized()
		{
			this.robotTier.RegisterOnRobotTierChanged(new Action<uint>(this.OnTierChanged));
			// The platoon tier listener can only be added once the social room connection exists,
			// so OnEventWrapperCreated registers it.
			PlayerIOComms.Instance.CreateJoinSocialEventRoom(new Action<Connection>(this.OnEventWrapperCreated), delegate(PlayerIOError error)
			{
				this.OnFailedToConnectToSocial(new Exception(error.ToString()));
			}, 0, 0);
			this.socialRequestFactory.Create<IGetPlatoonDataRequest>().SetAnswer(new ServiceAnswer<Platoon>(new Action<Platoon>(this.OnGetPlatoonData), new Action<ServiceBehaviour>(ErrorWindow.ShowStandardErrorWindow))).Execute();
		}

		public void SetCooldownTime(float cooldownTime)
		{
			this._cooldownTimer.StartCounting(cooldownTime);
		}

		public void OnFrameworkDestroyed()
		{
			// A fresh delegate with the same target and method compares equal, so this removes the
			// one added at initialization.
			this.robotTier.UnregisterOnRobotTierChanged(new Action<uint>(this.OnTierChanged));
			if (PlayerIOComms.Instance != null)
			{
				PlayerIOComms.Instance.RemoveMessageEventHandler(SocialEventCode.PlatoonTierChanged);
			}
		}

		private void OnGetPlatoonData(Platoon platoon)
		{
			if (platoon.isInPlatoon)
			{
				this.SetPlatoonData(true, platoon.tier);
			}
			else
			{
				// Outside a platoon, tier 0 is stored but never read, because the platoon check
				// first requires _isInPlatoon.
				this.SetPlatoonData(false, 0U);
			}
		}

		public void SetMinTier(uint minTierToPlayBoss)
		{
			this._minTierToPlayBoss = minTierToPlayBoss;
			this.UpdateTierLocked();
		}

		private void OnPlatoonTierChanged(uint tier)
		{
			this.SetPlatoonData(true, tier);
		}

		public void PlatoonUpdate(Platoon platoon)
		{
			this.SetPlatoonData(platoon.isInPlatoon, platoon.tier);
		}

		private void OnEventWrapperCreated(Connection conn)
		{
			PlayerIOComms.Instance.AddMessageEventHandler<uint>(SocialEventCode.PlatoonTierChanged, this.socialEventHandlerFactory.Create<PlatoonTierChangedEventListener, uint>(new Action<uint>(this.OnPlatoonTierChanged)));
		}

		private void OnFailedToConnectToSocial(Exception e)
		{
			ErrorWindow.ShowErrorWindow(new GenericErrorData("Robocloud Error", e.Message));
		}

		private void SetPlatoonData(bool isInPlatoon, uint tier)
		{
			this._isInPlatoon = isInPlatoon;
			this._platoonTier = tier;
			this.onPlatoonTierChanged();
		}

		public GameModeAvailabilityState GetBattleAvailability()
		{
			// Checks run in priority order, and a robot that fails several reports only the first;
			// e.g. a platoon tier mismatch hides a running cooldown.
			if (this._isInPlatoon && this.robotTier.currentTier != this._platoonTier)
			{
				return GameModeAvailabilityState.PlatoonLocked;
			}
			if (!this._isTierUnlocked)
			{
				return GameModeAvailabilityState.TierLocked;
			}
			if (!this._cooldownTimer.IsCooldownFinished())
			{
				return GameModeAvailabilityState.CooldownLocked;
			}
			if (this.rankedBattleTimerLobby.IsBattleRanked())
			{
				return GameModeAvailabilityState.RankLocked;
			}
			return GameModeAvailabilityState.Enabled;
		}

		public void Tick(float deltaTime)
		{
			this._cooldownTimer.Tick(deltaTime);
		}

		private void UpdateTierLocked()
		{
			// The megabot answer comes through a callback, so the lock flag may update after this
			// call returns.
			this.robotTier.IsMegabot(this.robotTier.currentTier, new Action<bool>(this.UpdateTierLocked));
		}

		private void UpdateTierLocked(bool isMegabot)
		{
			// Unlocked needs the tier at or above the minimum and a robot that is not a megabot;
			// onTierLockChanged fires only when the flag actually flips.
			bool flag = this.robotTier.currentTier >= this._minTierToPlayBoss && !isMegabot;
			if (flag != this._isTierUnlocked)
			{
				this._isTierUnlocked = flag;
				this.onTierLockChanged();
			}
		}

		private void OnTierChanged(uint tier)
		{
			this.UpdateTierLocked();
		}

		/// <summary>
		/// uint.MaxValue keeps the mode tier-locked until SetMinTier supplies the real minimum.
		/// </summary>
		private uint _minTierToPlayBoss = uint.MaxValue;

		private bool _isTierUnlocked;

		private BattleCooldownTimer _cooldownTimer = new BattleCooldownTimer();

		private bool _isInPlatoon;

		private uint _platoonTier;
	}
}
