/*
 * Keeps one MachineModel per player id in a dictionary, so callers can register, unregister, look
 * up and list the players that currently have a machine.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Simulation;
using UnityEngine;
using Random = UnityEngine.Random;

[Obsolete]
internal sealed class MachineModelContainer
{
    private readonly Dictionary<int, MachineModel> _machineModels = new Dictionary<int, MachineModel>();

    public void RegisterMachineModel(int player, MachineModel machine)
    {
        // Dictionary.Add throws if the id is already present, so a player must be unregistered
        // before being registered again.
        _machineModels.Add(player, machine);
    }

    public void UnregisterMachineModel(int player)
    {
        _machineModels.Remove(player);
    }

    public MachineModel GetMachineModel(int player)
    {
        // Throws KeyNotFoundException for an unknown id; check IsMachineRegistered first when
        // unsure.
        return _machineModels[player];
    }

    public bool IsMachineRegistered(int playerId)
    {
        return _machineModels.ContainsKey(playerId);
    }

    public ICollection<int> GetConnectedPlayerIds()
    {
        return _machineModels.Keys;
    }
}
