using System.Collections.Generic;

/// <summary>
/// The MachineCluster of every registered machine, by target type, owner id and machine id.
/// </summary>
internal sealed class MachineClusterContainer
{
	readonly Dictionary<int, MachineCluster> _clusters = new Dictionary<int, MachineCluster>();

	public void RegisterMachineCluster(TargetType type, int id, int machineId, MachineCluster cluster)
	{
		_clusters[LookupKey.GetCombinedKey(type, id, machineId)] = cluster;
	}

	public MachineCluster GetMachineCluster(TargetType type, int id, int machineId)
	{
		return GetMachineClusterLookupKey(LookupKey.GetCombinedKey(type, id, machineId));
	}

	public MachineCluster GetMachineClusterLookupKey(int lookupKey)
	{
		MachineCluster cluster;
		_clusters.TryGetValue(lookupKey, out cluster);
		return cluster;
	}
}
