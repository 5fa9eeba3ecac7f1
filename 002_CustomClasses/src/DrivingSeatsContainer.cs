/*
 * Maps each driving seat Transform to one integer key that LookupKey builds from target type,
 * player id and machine id, so registration, removal and lookups all go through the same
 * dictionary. Lookups by player alone get the machine from the injected machines container's
 * active machine id.
 */
using System.Collections.Generic;

using DesignByContract;

using UnityEngine;

internal sealed class DrivingSeatsContainer
{
    [Svelto.IoC.Inject(true)]
    internal CustomClasses.Simulation.MachinesContainer machinesContainer
    {
        private get; set;
    }

    /// <summary>
    /// Registering again with the same key replaces the earlier seat; a null seat fails the
    /// contract check.
    /// </summary>
    public void RegisterDrivingSeat(TargetType type, int playerId, int machineId, Transform drivingSeat)
    {
        Check.Require(drivingSeat != null, string.Format("Attempted to register null seat for {0}/{1}", playerId, machineId));
        _drivingSeats[LookupKey.GetCombinedKey(type, playerId, machineId)] = drivingSeat;
    }

    /// <summary>
    /// Removes keys for machine ids 0 up to the player's machine count, so a seat registered with
    /// an id at or above that count stays.
    /// </summary>
    public void UnregisterDrivingSeat(TargetType type, int player)
    {
        for (int i = 0; i < CustomClasses.Simulation.MachinesContainer.GetMachineCount(type, player); i++)
        {
            _drivingSeats.Remove(LookupKey.GetCombinedKey(type, player, i));
        }
    }

    public Transform GetDrivingSeat(TargetType type, int playerId, int machineId)
    {
        // The indexer throws KeyNotFoundException when no seat was registered for the key.
        return _drivingSeats[LookupKey.GetCombinedKey(type, playerId, machineId)];
    }

    public Transform GetDrivingSeat(TargetType type, int playerId)
    {
        return _drivingSeats[LookupKey.GetCombinedKey(type, playerId, machinesContainer.GetActiveMachineId(type, playerId))];
    }

    public Transform GetDrivingSeatLookupKey(int lookupKey)
    {
        return _drivingSeats[lookupKey];
    }

    private Dictionary<int, Transform> _drivingSeats = new Dictionary<int, Transform>();
}
