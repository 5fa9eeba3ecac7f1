using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rigidbody of every registered machine, by target type, owner id and machine id.
/// </summary>
public sealed class RigidbodyDataContainer
{
	readonly Dictionary<int, Rigidbody> _rigidbodies = new Dictionary<int, Rigidbody>();

	public void RegisterRigidBodyData(TargetType type, int id, int machineId, Rigidbody rigidbody)
	{
		_rigidbodies[LookupKey.GetCombinedKey(type, id, machineId)] = rigidbody;
	}

	public Rigidbody GetRigidBodyData(TargetType type, int id)
	{
		return GetRigidBodyData(type, id, 0);
	}

	public Rigidbody GetRigidBodyData(TargetType type, int id, int machineId)
	{
		return GetRigidBodyDataLookupKey(LookupKey.GetCombinedKey(type, id, machineId));
	}

	public Rigidbody GetRigidBodyDataLookupKey(int lookupKey)
	{
		Rigidbody rigidbody;
		_rigidbodies.TryGetValue(lookupKey, out rigidbody);
		return rigidbody;
	}
}
