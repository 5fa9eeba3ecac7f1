/*
 * Registers a coroutine with the world-switch dispatcher after injection; when it runs and
 * WorldSwitching.IsMultiplayer() is true, it reports the weapon type used and the current robot
 * tier to analytics.
 */
using System.Collections;
using Svelto.IoC;

namespace Mothership
{
    public sealed class WeaponsUsedTracker : IInitialize
    {
        [Inject]
        internal IDispatchWorldSwitching       worldSwitch { private get; set; }
        [Inject]
        internal WeaponTypeEditModeCount       weapontType { private get; set; }
        [Inject]
        internal IRobotTier               robotTier { private get; set; }

        public void OnDependenciesInjected()
        {
            // Calling OnWorldSwitching() only creates the iterator; its body runs when the
            // dispatcher iterates it.
            worldSwitch.OnWorldIsSwitching.Add(OnWorldSwitching());
        }

        IEnumerator OnWorldSwitching()
        {
            if (WorldSwitching.IsMultiplayer())
            {
                AnalyticsEvent.BI_WeaponUsed(weapontType.GetWeaponTypeUsed().ToString(), robotTier.currentTier);
            }
            yield break;
        }
    }
}
