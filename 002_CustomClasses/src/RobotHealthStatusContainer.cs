/*
 * Stores a robot status per target, keyed by one int built from target type, player id and machine
 * id with LookupKey.GetCombinedKey.
 */
using System.Collections.Generic;
using UnityEngine;
class RobotHealthStatusContainer
{
    private Dictionary<int, RobotHealthStatus.RobotStatus> _roboStatus =
        new Dictionary<int, RobotHealthStatus.RobotStatus>();

    public void SetRoboStatus(TargetType type, int playerId, int machineId, RobotHealthStatus.RobotStatus status)
    {
        var key = LookupKey.GetCombinedKey(type, playerId, machineId);
        // The indexer overwrites any earlier status for the same key.
        _roboStatus[key] = status;
    }

    public RobotHealthStatus.RobotStatus GetRoboStatus(TargetType type, int playerId, int machineId)
    {
        var key = LookupKey.GetCombinedKey(type, playerId, machineId);
        // Throws KeyNotFoundException when no status was set for this key.
        return _roboStatus[key];
    }

    /// <summary>
    /// Takes a key already built by LookupKey.GetCombinedKey, so it finds the same entries as the
    /// typed overloads.
    /// </summary>
    public RobotHealthStatus.RobotStatus GetRoboStatusLookupKey(int combinedLookupKey)
    {
        return _roboStatus[combinedLookupKey];
    }
}
