/*
 * Registers callbacks for tier data, delivered as float, uint, uint and string lists, and for
 * fusion-shield tier uint lists.
 */
using System;
using System.Collections.Generic;

public interface ITierData
{
    void RegisterOnTierDataLoaded(Action<List<float>, List<uint>, List<uint>, List<string>> action);
    void RegisterOnFusionShieldTierDataLoaded(Action<List<uint>> action);
}
