using System.Collections.Generic;

/// <summary>
/// The MachineInfo of every registered machine, by target type, owner id and machine id.
/// </summary>
internal sealed class MachineInfoContainer
{
	readonly Dictionary<int, MachineInfo> _infos = new Dictionary<int, MachineInfo>();

	public void RegisterInfo(TargetType type, int id, int machineId, MachineInfo info)
	{
		_infos[LookupKey.GetCombinedKey(type, id, machineId)] = info;
	}

	public MachineInfo GetMachineInfo(TargetType type, int id)
	{
		return GetMachineInfoLookupKey(LookupKey.GetCombinedKey(type, id, 0));
	}

	public MachineInfo GetMachineInfoLookupKey(int lookupKey)
	{
		MachineInfo info;
		_infos.TryGetValue(lookupKey, out info);
		return info;
	}
}
