/*
 * Hands out spawn points per group, carries spawn-point requests over the network and keeps a
 * registry of machine maps. A SpawnPoints component registers its array under its teamId when it
 * starts. GetNextFreeSpawnPoint then picks an index, locks it and returns the point, so later
 * calls for the same group skip that point. The request payload is written and read back as a
 * length-prefixed ASCII name followed by a megabot flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Framework.ES;
using CustomClasses;

sealed class SpawnPointManager : ISpawnPointManager
{	
	/// <summary>
	/// Both maps use group ids as keys; a group's lock set is created at the moment its points are
	/// added.
	/// </summary>
	Dictionary<int, SpawningPoint[]> _spawnPointGroupMap = new Dictionary<int, SpawningPoint[]>();
	Dictionary<int, HashSet<uint>> _lockedSpawnPoints = new Dictionary<int, HashSet<uint>>();
	
	[Svelto.IoC.Inject(true)] public NetworkMachineManager	machineManager	{ private get; set; }
	
	/// <summary>
	/// Uses Add on both maps, so registering the same groupId twice throws.
	/// </summary>
	public void AddSpawningPointList(int groupId, SpawningPoint[] spawnPoints)
	{
		_spawnPointGroupMap.Add(groupId, spawnPoints);
		_lockedSpawnPoints.Add(groupId, new HashSet<uint>());
	}
	
	/// <summary>
	/// Returns null for an unknown group or for an index past the end, e.g. index 4 in a four-point
	/// group, or any index in an empty group.
	/// </summary>
	SpawningPoint GetSpawnPoint(uint index, int groupId)
	{
		if (!_spawnPointGroupMap.ContainsKey(groupId))
			return null;
		
		if (_spawnPointGroupMap[groupId].Length <= index)
			return null;
		
		return _spawnPointGroupMap[groupId][index];
	}
	
	public SpawningPoint GetNextFreeSpawnPoint(int groupId, bool megabot)
	{
		uint index = GetNextFreeSpawnPointIndex(groupId, megabot);
		LockSpawnPoint(index, groupId);
		return GetSpawnPoint(index, groupId);
	}
	
	/// <summary>
	/// First pass looks for an unlocked point inside the shield whose megabot flag matches; the
	/// second drops the flag match. When neither finds one, or the group is unknown, it returns 0
	/// even though point 0 may already be locked or outside the shield.
	/// </summary>
	uint GetNextFreeSpawnPointIndex(int groupId, bool megabot)
	{
		SpawningPoint[] spawnPoints;
		if (_spawnPointGroupMap.TryGetValue(groupId, out spawnPoints))
		{
			for (uint i = 0; i < spawnPoints.Length; i++)
				if (!IsLocked(i, groupId) && spawnPoints[i].megabotSpawnPoint == megabot)
					if (!spawnPoints[i].isOutsideFusionShield)
						return i;
		}
		
		if (_spawnPointGroupMap.ContainsKey(groupId))
		{
			for (uint i = 0; i < spawnPoints.Length; i++)
				if (!IsLocked(i, groupId))
					if (!spawnPoints[i].isOutsideFusionShield)
						return i;
		}
		
		return 0;
	}
	
	void LockSpawnPoint(uint id, int groupId)
	{
		HashSet<uint> locked;
		if (_lockedSpawnPoints.TryGetValue(groupId, out locked))
			locked.Add(id);
	}
	
	void UnlockSpawnPoint(uint id, int groupId)
	{
		_lockedSpawnPoints[groupId].Remove(id);
	}
	
	void UnlockAllSpawnPoints()
	{
		_lockedSpawnPoints.Clear();
	}
	
	bool IsLocked(uint id, int groupId)
	{
		return _lockedSpawnPoints.ContainsKey(groupId) &&  _lockedSpawnPoints[groupId].Contains(id);
	}
}
sealed class SpawnPointRequestDependency : NetworkEvents.NetworkDependency
{
	public string	name;
	public bool		megabot;
	
	/// <summary>
	/// Layout is an Int32 length, that many ASCII bytes, then one bool byte; ASCII gives one byte
	/// per char, so name.Length matches the byte count.
	/// </summary>
	public override byte[] Serialise()
	{
		using (var stream = new System.IO.MemoryStream())
		{
			using (var writer = new System.IO.BinaryWriter(stream))
			{
				writer.Write(name.Length);
				writer.Write(System.Text.Encoding.ASCII.GetBytes(name));
				writer.Write(megabot);
			}
			return stream.ToArray();
		}
	}
	
	public override void Deserialise(byte[] data)
	{
		using (var reader = new CustomClasses.ReadWrite.FastBinaryReader(data))
		{
			int length	= reader.ReadInt32();
			// Rejects a negative length or one longer than the bytes after the 4-byte prefix, so
			// with 10 bytes of data the name may be at most 6 long.
			if (length < 0 || length > data.Length - sizeof(int))
				throw new System.IO.InvalidDataException("Invalid name length in spawn point request: " + length);
			name		= System.Text.Encoding.ASCII.GetString(reader.ReadBytes(length));
			megabot		= reader.ReadBoolean();
		}
	}
	
	public SpawnPointRequestDependency(byte[] data) : base (data) {}
	public SpawnPointRequestDependency(string _name)
	{
		name = _name;
		megabot = false;
	}
	
	public SpawnPointRequestDependency(string _name, bool _megabot)
	{
		name = _name;
		megabot = _megabot;
	}
}

public sealed class SpawnPoints : MonoBehaviour
{	
	[Svelto.IoC.Inject(true)] internal ISpawnPointManager spawnPointManager {private get; set;}

	public SpawningPoint[] spawningPoints;
	public int teamId = 0;

	void Start()
	{
		AddSpawnPoints();
	}

	void AddSpawnPoints()
	{
		if (spawnPointManager != null)
			spawnPointManager.AddSpawningPointList(teamId, spawningPoints);
	}
}

sealed class SpawnInParamaters
{
	public readonly int			playerId;
	public readonly int 		machineId;
	public readonly int			teamId;
	public readonly string 		playerName;
	public readonly bool 		isPrimaryMachine;
	public readonly bool 		isOtherMachine;
	public readonly PreloadedMachine 	preloadedMachine;
	
	public SpawnInParamaters(int pid, int mid, int teamId, string playerName, PreloadedMachine machine)
	{
		playerId = pid;
		machineId = mid;
		this.teamId = teamId;
		this.playerName = playerName;
		preloadedMachine = machine;
		// Machine id 0 marks the primary machine; every other id is an other machine.
		isPrimaryMachine = machineId == 0;
		isOtherMachine = !isPrimaryMachine;
	}
}

/// <summary>
/// The machine map of every registered machine, by target type, owner id and machine id.
/// </summary>
internal sealed class NetworkMachineManager
{
	readonly Dictionary<int, IMachineMap> _machineMaps = new Dictionary<int, IMachineMap>();

	public void RegisterMachineMap(TargetType type, int id, int machineId, IMachineMap machineMap)
	{
		// Overwrites any map already stored under the same combined key.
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
		// Yields null when no map is registered under the key.
		_machineMaps.TryGetValue(lookupKey, out machineMap);
		return machineMap;
	}
}
