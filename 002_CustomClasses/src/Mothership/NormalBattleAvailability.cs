/*
 * Decides whether normal battles are available from two flags: a megabot tier lock and a platoon
 * whose tier differs from the robot's. On framework start, it listens for robot tier changes,
 * joins a social event room to receive platoon tier changes, and requests the current platoon
 * data; on teardown, it drops both listeners. Platoon data from the request, the room event or
 * PlatoonUpdate all pass through SetPlatoonData, which raises onPlatoonTierChanged. Megabot status
 * is fetched on each robot tier change and raises onTierLockChanged only when the flag flips.
 */
using System;
using PlayerIOClient;
using Svelto.IoC;
using Svelto.ServiceLayer;
using Svelto.Context;

namespace Mothership
{
    sealed class NormalBattleAvailability : IWaitForFrameworkInitialization, IWaitForFrameworkDestruction
    {
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event Action onTierLockChanged = () => { };
        public event Action onPlatoonTierChanged = () => { };

        [Inject] public IRobotTier robotTier { private get; set; }
        [Inject] internal SocialServiceLayer.ISocialEventHandlerFactory socialEventHandlerFactory { private get; set; }
        [Inject] internal SocialServiceLayer.ISocialRequestFactory socialRequestFactory { private get; set; }

        public void OnFrameworkInitialized()
        {
            robotTier.RegisterOnRobotTierChanged(OnTierChanged);

            PlayerIOComms.Instance.CreateJoinSocialEventRoom(
                OnEventWrapperCreated,
                error => OnFailedToConnectToSocial(new Exception(error.ToString())));

            socialRequestFactory.Create<SocialServiceLayer.IGetPlatoonDataRequest>()
                .SetAnswer(new ServiceAnswer<Platoon>(OnGetPlatoonData, ErrorWindow.ShowStandardErrorWindow))
                .Execute();
        }

        public void OnFrameworkDestroyed()
        {
            robotTier.UnregisterOnRobotTierChanged(OnTierChanged);

            // The comms instance is checked before use because it may already be gone when the
            // framework is destroyed.
            if (PlayerIOComms.Instance != null)
            {
                PlayerIOComms.Instance.RemoveMessageEventHandler(SocialServiceLayer.SocialEventCode.PlatoonTierChanged);
            }
        }

        public GameModeAvailabilityState GetBattleAvailability()
        {
            // The megabot lock takes precedence. For example, in a tier-3 platoon with a tier-2
            // robot the result is PlatoonLocked, unless the megabot flag is set.
            if (_isMegabotTier)
            {
                return GameModeAvailabilityState.MegabotLocked;
            }
            else if (_isInPlatoon && robotTier.currentTier != _platoonTier)
            {
                return GameModeAvailabilityState.PlatoonLocked;
            }

            return GameModeAvailabilityState.Enabled;
        }

        void OnEventWrapperCreated(Connection conn)
        {
            // The platoon tier handler is registered only once the room connection succeeds, and
            // it is removed by event code at teardown.
            PlayerIOComms.Instance.AddMessageEventHandler<uint>(
                SocialServiceLayer.SocialEventCode.PlatoonTierChanged,
                socialEventHandlerFactory.Create<SocialServiceLayer.PlatoonTierChangedEventListener, uint>(OnPlatoonTierChanged));
        }

        void OnFailedToConnectToSocial(Exception e)
        {
            ErrorWindow.ShowErrorWindow(new GenericErrorData("Robocloud Error", e.Message));
        }

        void OnGetPlatoonData(Platoon platoon)
        {
            SetPlatoonData(platoon.isInPlatoon, platoon.tier);
        }

        void OnPlatoonTierChanged(uint tier)
        {
            // A platoon tier event implies membership, so the in-platoon flag is set to true.
            SetPlatoonData(true, tier);
        }

        public void PlatoonUpdate(Platoon platoon)
        {
            SetPlatoonData(platoon.isInPlatoon, platoon.tier);
        }

        void SetPlatoonData(bool isInPlatoon, uint tier)
        {
            _isInPlatoon = isInPlatoon;
            _platoonTier = tier;
            // Raised on every update, even when the membership and tier are unchanged.
            onPlatoonTierChanged();
        }

        void UpdateTierLocked()
        {
            robotTier.GetMegabotBattleStatus((isMegabotTier, isMegabotCpu) =>
            {
                // Compares against the stored flag so listeners hear only real lock changes, not
                // every tier change.
                if (isMegabotTier != _isMegabotTier)
                {
                    _isMegabotTier = isMegabotTier;
                    onTierLockChanged();
                }
            });
        }

        void OnTierChanged(uint tier)
        {
            UpdateTierLocked();
        }

        /// <summary>
        /// Stays false until a robot tier change triggers the first status query.
        /// </summary>
        bool _isMegabotTier;
        bool _isInPlatoon;
        uint _platoonTier;
    }
}
