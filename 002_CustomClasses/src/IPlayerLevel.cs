/*
 * Sets the uint player level in two ways, with SetPlayerLevelAfterLoad returning a bool, and pairs
 * register and unregister calls for level-changed and after-loading callbacks.
 */
using System;

public interface IPlayerLevel
{
    void UpdatePlayerLevel(uint newLevel);
    bool SetPlayerLevelAfterLoad(uint newLevel);
    void OnPlayerLevelChanged(Action<uint> action);
    void UnregisterOnPlayerLevelChanged(Action<uint> action);
    void OnPlayerLevelChangedAfterLoading(Action<uint> action);
    void UnregisterOnPlayerLevelChangedAfterLoading(Action<uint> action);
}
