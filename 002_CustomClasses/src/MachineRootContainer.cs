using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root game object of every registered machine, and back from a root to its owner and
/// machine id.
/// </summary>
public sealed class MachineRootContainer
{
	struct Owner
	{
		public int id;
		public int machineId;
	}

	readonly Dictionary<int, GameObject> _roots = new Dictionary<int, GameObject>();
	readonly Dictionary<TargetType, Dictionary<GameObject, Owner>> _owners = new Dictionary<TargetType, Dictionary<GameObject, Owner>>();

	public void RegisterMachineRoot(TargetType type, int id, int machineId, GameObject root)
	{
		_roots[LookupKey.GetCombinedKey(type, id, machineId)] = root;
		GetOwners(type)[root] = new Owner { id = id, machineId = machineId };
	}

	public GameObject GetMachineRoot(TargetType type, int id)
	{
		return GetMachineRoot(type, id, 0);
	}

	public GameObject GetMachineRoot(TargetType type, int id, int machineId)
	{
		GameObject root;
		_roots.TryGetValue(LookupKey.GetCombinedKey(type, id, machineId), out root);
		return root;
	}

	/// <summary>
	/// -1 for a root that was never registered.
	/// </summary>
	public int GetPlayerFromRoot(TargetType type, GameObject root)
	{
		Owner owner;
		return root != null && GetOwners(type).TryGetValue(root, out owner) ? owner.id : -1;
	}

	public int GetMachineIdFromRoot(TargetType type, GameObject root)
	{
		Owner owner;
		return root != null && GetOwners(type).TryGetValue(root, out owner) ? owner.machineId : -1;
	}

	public bool IsMachineRootRegisterred(TargetType type, GameObject root)
	{
		return root != null && GetOwners(type).ContainsKey(root);
	}

	public bool IsMachineRegistered(TargetType type, GameObject root)
	{
		return IsMachineRootRegisterred(type, root);
	}

	Dictionary<GameObject, Owner> GetOwners(TargetType type)
	{
		Dictionary<GameObject, Owner> owners;
		if (!_owners.TryGetValue(type, out owners))
		{
			owners = new Dictionary<GameObject, Owner>();
			_owners.Add(type, owners);
		}
		return owners;
	}
}
