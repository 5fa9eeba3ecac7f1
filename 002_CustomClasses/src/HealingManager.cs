using System.Collections.Generic;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Applies confirmed heals and respawns to machines: sets the cubes' health, and brings cubes
/// that were destroyed back into the machine (shown again, counted in its health again).
/// </summary>
internal sealed class HealingManager
{
	const int CUBES_RESPAWNED_PER_CALL = 20;

	readonly FasterList<InstantiatedCube> _revived = new FasterList<InstantiatedCube>();

	[Inject(true)]
	internal NetworkMachineManager machineManager { private get; set; }

	[Inject(true)]
	internal CustomClasses.Simulation.MachinesContainer machinesContainer { private get; set; }

	[Inject(true)]
	internal RobotHealthStatus robotHealthStatus { private get; set; }

	[Inject(true)]
	internal RobotHealthStatusContainer robotHealthStatusContainer { private get; set; }

	/// <summary>
	/// Each group holds, per cube, the health the heal leaves it with; the key is the healed
	/// player (or base, tower) id, and the heal applies to its active machine.
	/// </summary>
	public void PerformHealing(Dictionary<int, DestructionGroup> perPlayerHealGroups, int healerId, TargetType healerType)
	{
		foreach (KeyValuePair<int, DestructionGroup> group in perPlayerHealGroups)
		{
			_revived.Clear();
			foreach (KeyValuePair<InstantiatedCube, int> heal in group.Value.cubes)
			{
				InstantiatedCube cube = heal.Key;
				if (cube.isDestroyed && heal.Value > 0)
					_revived.Add(cube);
				cube.health = Mathf.Min(heal.Value, cube.totalHealth);
				cube.pendingDamage = 0;
			}

			TargetType type = group.Value.targetType;
			Revive(LookupKey.GetCombinedKey(type, group.Key, machinesContainer.GetActiveMachineId(type, group.Key)), _revived);
		}
	}

	/// <summary>
	/// Clears the damage still waiting on the machine's cubes before it is respawned.
	/// </summary>
	public void PrepareForRespawn(int combinedKey)
	{
		IMachineMap machineMap = machineManager.GetMachineMapLookupKey(combinedKey);
		if (machineMap == null)
			return;

		foreach (InstantiatedCube cube in machineMap.GetAllInstantiatedCubes())
		{
			cube.pendingDamage = 0;
			cube.lastDamageApplied = 0;
			cube.lastShieldDamageApplied = 0;
		}
	}

	/// <summary>
	/// Respawns the next few cubes of the list at full health, taking them off it; call again
	/// until the list is empty.
	/// </summary>
	public void RespawnCubes(FasterList<InstantiatedCube> cubes, TargetType type, int id, int weaponSlot, out FasterList<InstantiatedCube> respawnedCubes)
	{
		respawnedCubes = new FasterList<InstantiatedCube>();
		int count = Mathf.Min(CUBES_RESPAWNED_PER_CALL, cubes.Count);
		for (int i = 0; i < count; i++)
		{
			InstantiatedCube cube = cubes[cubes.Count - 1];
			cubes.RemoveAt(cubes.Count - 1);

			cube.health = cube.totalHealth;
			cube.shields = cube.maxShields;
			cube.pendingDamage = 0;
			respawnedCubes.Add(cube);
		}

		Revive(LookupKey.GetCombinedKey(type, id, 0), respawnedCubes);
	}

	void Revive(int combinedKey, FasterList<InstantiatedCube> cubes)
	{
		if (cubes.Count == 0)
			return;

		IMachineMap machineMap = machineManager.GetMachineMapLookupKey(combinedKey);
		MachineMap map = machineMap as MachineMap;
		for (int i = 0; i < cubes.Count; i++)
		{
			if (map != null)
				map.RestoreCube(cubes[i]);

			GameObject cubeObject = machineMap != null ? machineMap.GetCubeAt(cubes[i].gridPos) : null;
			if (cubeObject != null)
				cubeObject.SetActive(true);
		}

		robotHealthStatus.AddRespawnedCubes(cubes, robotHealthStatusContainer.GetRoboStatusLookupKey(combinedKey));
	}
}
