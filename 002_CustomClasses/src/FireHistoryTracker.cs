/*
 * Holds a fire-rate averager per player and, separately, a per-player map with one averager per
 * weapon key. Registration and lookup are keyed by player number.
 */
using System.Collections.Generic;

internal sealed class FireHistoryTracker
{
    public void RegisterFireRateHistory(int player, TimestampAverager fireRateHistory)
    {
        // Dictionary.Add throws if the player is already registered, so unregister before
        // registering again.
        _playerFireRateHistory.Add(player, fireRateHistory);
    }

    public void UnregisterFireRateHistory(int player)
    {
        _playerFireRateHistory.Remove(player);
    }

    public TimestampAverager GetFireRateHistory(int shooter)
    {
        // The indexer throws if the shooter was never registered or has since been unregistered.
        return _playerFireRateHistory[shooter];
    }

    // Weapon history:
    public void RegisterPerWeaponHistory(int player, Dictionary<uint, InstantiatedWeapon> weapons, int numToAverage)
    {
        Dictionary<uint, TimestampAverager> newList = new Dictionary<uint, TimestampAverager>();
        // Only the weapon keys are used, and each key gets its own averager sized by numToAverage.
        foreach (uint key in weapons.Keys)
        {
            newList.Add(key, new TimestampAverager(numToAverage));
        }

        _perWeaponHistory.Add(player, newList);
    }

    public void UnregisterPerWeaponHistory(int player)
    {
        _perWeaponHistory.Remove(player);
    }

    public Dictionary<uint, TimestampAverager> GetPerWeaponHistory(int shooter)
    {
        return _perWeaponHistory[shooter];
    }

    #region Private Members
    Dictionary<int, TimestampAverager> _playerFireRateHistory = new Dictionary<int, TimestampAverager>();
    Dictionary<int, Dictionary<uint, TimestampAverager>> _perWeaponHistory = new Dictionary<int, Dictionary<uint, TimestampAverager>>();
    #endregion
}
