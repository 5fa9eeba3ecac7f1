/*
 * Subscribes to player level and robot tier changes after injection and unsubscribes when the
 * framework is destroyed. While in the mothership, each new value that differs from the last one
 * sent is reported together with that previous value and is then remembered.
 */
using Svelto.Context;
using Svelto.IoC;

namespace Mothership
{
    /// <summary>
    /// This class exists to trigger analytics events for detecting players
    /// that cheat upon entry to mothership with fake level & tier progress.
    /// </summary>
    class WorldSwitchingAnalytics : IWaitForFrameworkDestruction, IInitialize
    {
        [Inject]
        IPlayerLevel playerLevel { get; set; }

        [Inject]
        IRobotTier roboTier { get; set; }

        /// <summary>
        /// Static, so the last sent values persist across instances; both start at 0, so the first
        /// report carries 0 as the previous value.
        /// </summary>
        static uint _lastLevelSent, _lastTierSent;

        public void OnDependenciesInjected()
        {
            playerLevel.OnPlayerLevelChanged(OnPlayerLevelChanged);
            roboTier.RegisterOnRobotTierChanged(OnRoboTierChanged);
        }

        public void OnFrameworkDestroyed()
        {
            playerLevel.UnregisterOnPlayerLevelChanged(OnPlayerLevelChanged);
            roboTier.UnregisterOnRobotTierChanged(OnRoboTierChanged);
        }

        void OnPlayerLevelChanged(uint level)
        {
            // Example: level 5 then 5 again sends one event (0 to 5), and the repeat is skipped.
            if (WorldSwitching.isMothership && _lastLevelSent != level)
            {
               AnalyticsEvent.BI_LevelUsedInGame(_lastLevelSent, level);
                _lastLevelSent = level;
            }
        }

        void OnRoboTierChanged(uint tier)
        {
            if (WorldSwitching.isMothership && _lastTierSent != tier)
            {
                AnalyticsEvent.BI_TierUsedInGame(_lastTierSent, tier);
                _lastTierSent = tier;
            }
        }
    }
}
