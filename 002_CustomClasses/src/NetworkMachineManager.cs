using System.Collections.Generic;

/// <summary>
/// The machine map of every registered machine, by target type, owner id and machine id.
/// </summary>
internal sealed class NetworkMachineManager
{
	readonly Dictionary<int, IMachineMap> _machineMaps = new Dictionary<int, IMachineMap>();

	public void RegisterMachineMap(TargetType type, int id, int machineId, IMachineMap machineMap)
	{
		_machineMaps[LookupKey.GetCombinedKey(type, id, machineId)] = machineMap;
	}

	public IMachineMap GetMachineMap(TargetType type, int id)
	{
		return GetMachineMap(type, id, 0);
	}

	public IMachineMap GetMachineMap(TargetType type, int id, int machineId)
	{
		return GetMachineMapLookupKey(LookupKey.GetCombinedKey(type, id, machineId));
	}

	public IMachineMap GetMachineMapLookupKey(int lookupKey)
	{
		IMachineMap machineMap;
		_machineMaps.TryGetValue(lookupKey, out machineMap);
		return machineMap;
	}
}
