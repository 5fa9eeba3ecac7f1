/*
 * Publishes world-switch start and just-switched events, plus a parallel task collection for the
 * switch.
 */
using System;
using Svelto.Tasks;

public interface IDispatchWorldSwitching
{
    ParallelTaskCollection OnWorldIsSwitching { get; }

    event Action OnStartWorldSwitch;
    event Action<bool> OnWorldJustSwitched;
}
