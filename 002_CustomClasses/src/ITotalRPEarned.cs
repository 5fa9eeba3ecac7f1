/*
 * Sets or changes total RP earned, taking signed increments, and registers loaded and changed
 * callbacks.
 */
using System;

public interface ITotalRPEarned
{
    void UpdateTotalRPEarned(uint totalRP);
    void OnTotalRPEarnedLoaded(Action<uint> action);
    void OnTotalRPEarnedChanged(Action<uint> action);
    void ChangeTotalRPEarned(int incrementAmount);
}
