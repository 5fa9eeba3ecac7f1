/*
 * Decides whether match mode can be entered by combining two rules. The robot's current tier must
 * equal the tier set for match mode, and when in a platoon, it must equal the platoon's tier. On
 * framework initialization it subscribes to robot tier changes and joins the social event room so
 * platoon tier change messages arrive. It also requests the current platoon data once. Tier checks
 * raise onTierLockChanged only when the lock flips, while every platoon update raises
 * onPlatoonTierChanged. Listeners then call GetBattleAvailability for the combined state.
 */
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using System;

namespace Mothership
{
    internal sealed class MatchModeAvailability : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization
    {
        /// <summary>
        /// Empty default handlers let the events be invoked without a null check.
        /// </summary>
        public event Action onTierLockChanged = delegate { };
        public event Action onPlatoonTierChanged = delegate { };

        [Inject(true)]
        public IRobotTier robotTier { private get; set; }

		[Inject(true)]
		internal SocialServiceLayer.ISocialEventHandlerFactory socialEventHandlerFactory { private get; set; }

		[Inject(true)]
		internal SocialServiceLayer.ISocialRequestFactory socialRequestFactory { private get; set; }
		
		/// <summary>
		/// Starts at uint.MaxValue so the tier stays locked until SetMatchModeTier is called,
		/// unless the robot tier itself equals that value.
		/// </summary>
		private uint _matchModeTier = uint.MaxValue;
        private bool _isTierUnlocked;
        private bool _isInPlatoon;
        private uint _platoonTier;

        public void OnFrameworkInitialized()
        {
            robotTier.RegisterOnRobotTierChanged(OnTierChanged);
            PlayerIOComms.Instance.CreateJoinSocialEventRoom(OnEventWrapperCreated, 
                delegate(PlayerIOClient.PlayerIOError error) { OnFailedToConnectToSocial(new Exception(error.ToString())); });
            socialRequestFactory.Create<SocialServiceLayer.IGetPlatoonDataRequest>().
                SetAnswer(new ServiceAnswer<Platoon>(OnGetPlatoonData, ErrorWindow.ShowStandardErrorWindow)).Execute();
        }

        public void OnFrameworkDestroyed()
        {
            robotTier.UnregisterOnRobotTierChanged(OnTierChanged);
            // The comms singleton is checked for null before the platoon handler is removed; the
            // tier unregistration above has no such check.
            if(PlayerIOComms.Instance != null)
            {
                PlayerIOComms.Instance.RemoveMessageEventHandler(SocialServiceLayer.SocialEventCode.PlatoonTierChanged);
            }
        }

        public void SetMatchModeTier(uint matchModeTier)
        {
            _matchModeTier = matchModeTier;
            UpdateTierLocked();
        }

        private void OnEventWrapperCreated(PlayerIOClient.Connection conn)
        {
			PlayerIOComms.Instance.AddMessageEventHandler<uint>(SocialServiceLayer.SocialEventCode.PlatoonTierChanged,
				socialEventHandlerFactory.Create<SocialServiceLayer.PlatoonTierChangedEventListener, uint>(OnPlatoonTierChanged));
        }

        private void OnFailedToConnectToSocial(Exception e)
        {
            ErrorWindow.ShowErrorWindow(new GenericErrorData("Robocloud Error", e.Message));
        }

        /// <summary>
        /// The platoon rule wins. With the platoon at tier 3 and the robot at tier 2, this returns
        /// PlatoonLocked even if the match mode tier is also unmatched.
        /// </summary>
        public GameModeAvailabilityState GetBattleAvailability()
        {
            if (_isInPlatoon && robotTier.currentTier != _platoonTier)
            {
                return GameModeAvailabilityState.PlatoonLocked;
            }
            if (!_isTierUnlocked)
            {
                return GameModeAvailabilityState.TierLocked;
            }
            return GameModeAvailabilityState.Enabled;
        }

        private void UpdateTierLocked()
        {
            // For example, a match mode tier of 4 and a robot tier of 4 give true; a robot change
            // to tier 5 flips it and fires the event once.
            bool tierUnlocked = robotTier.currentTier == _matchModeTier;
            if(tierUnlocked != _isTierUnlocked)
            {
                _isTierUnlocked = tierUnlocked;
                onTierLockChanged();
            }
        }

        private void OnTierChanged(uint tier)
        {
            UpdateTierLocked();
        }

        public void PlatoonUpdate(Platoon platoon)
        {
            OnGetPlatoonData(platoon);
        }

        private void OnGetPlatoonData(Platoon platoon)
        {
            SetPlatoonData(platoon.isInPlatoon, platoon.tier);
        }

        /// <summary>
        /// A platoon tier change message implies membership, so isInPlatoon is forced to true.
        /// </summary>
        private void OnPlatoonTierChanged(uint tier)
        {
            SetPlatoonData(true, tier);
        }

        private void SetPlatoonData(bool isInPlatoon, uint tier)
        {
            _isInPlatoon = isInPlatoon;
            _platoonTier = tier;
            // Raised on every update, even if the membership and tier are unchanged.
            onPlatoonTierChanged();
        }
    }
}
