using System;
using Svelto.DataStructures;
using UnityEngine;

/// <summary>
/// Turns each destruction the DestructionManager applies into events: cubes destroyed or damaged
/// on the local player, on any player, on towers and team bases, and robots killed or gone.
/// </summary>
internal sealed class DestructionReporter
{
	public delegate void OnMachineKilledDelegate(int ownerId, int shooterId);

	public event Action<int> OnMachineDestroyed = delegate { };
	public event OnMachineKilledDelegate OnMachineKilled = delegate { };
	public event Action OnLocalPlayerSelfDestructs = delegate { };
	public event Action<int, FasterList<InstantiatedCube>, bool> OnLocalPlayerCubesDestroyed = delegate { };
	public event Action<int, FasterList<InstantiatedCube>> OnLocalPlayerCubeDamaged = delegate { };
	public event Action<int, int, FasterList<InstantiatedCube>, bool> OnPlayerCubesDestroyed = delegate { };
	public event Action<int, int, FasterList<InstantiatedCube>, bool> OnAnyPlayerCubesDestroyed = delegate { };
	public event Action<int, int, FasterList<InstantiatedCube>> OnAnyPlayerCubesDamaged = delegate { };
	public event Action<int, int, FasterList<InstantiatedCube>> OnFusionTowerCubesDamaged = delegate { };
	public event Action<int, int, FasterList<InstantiatedCube>> OnTeamBaseCubesDamaged = delegate { };

	static readonly FasterList<InstantiatedCube> _noCubes = new FasterList<InstantiatedCube>();

	/// <summary>
	/// destroyedCubes is null when a dead machine had no cubes left; damagedCubes is null for a
	/// killed machine. OnPlayerCubesDestroyed is only raised for players other than the local one.
	/// </summary>
	public void PostCubeDestroyed(bool machineDestroyed, int shooterId, int hitPlayerId, TargetType targetType, Transform machineRoot,
		FasterList<InstantiatedCube> destroyedCubes, FasterList<InstantiatedCube> damagedCubes, bool targetIsMe, IMachineMap machineMap)
	{
		FasterList<InstantiatedCube> destroyed = destroyedCubes ?? _noCubes;
		FasterList<InstantiatedCube> damaged = damagedCubes ?? _noCubes;

		switch (targetType)
		{
			case TargetType.Player:
				if (targetIsMe)
				{
					OnLocalPlayerCubesDestroyed(shooterId, destroyed, machineDestroyed);
					if (damaged.Count > 0)
						OnLocalPlayerCubeDamaged(shooterId, damaged);
				}
				else
					OnPlayerCubesDestroyed(shooterId, hitPlayerId, destroyed, machineDestroyed);

				OnAnyPlayerCubesDestroyed(shooterId, hitPlayerId, destroyed, machineDestroyed);
				if (damaged.Count > 0)
					OnAnyPlayerCubesDamaged(shooterId, hitPlayerId, damaged);

				if (machineDestroyed)
				{
					OnMachineKilled(hitPlayerId, shooterId);
					OnMachineDestroyed(hitPlayerId);
				}
				break;
			case TargetType.FusionTower:
			case TargetType.TeamBase:
				FasterList<InstantiatedCube> hit = new FasterList<InstantiatedCube>(destroyed.Count + damaged.Count);
				for (int i = 0; i < destroyed.Count; i++)
					hit.Add(destroyed[i]);
				for (int i = 0; i < damaged.Count; i++)
					hit.Add(damaged[i]);
				if (targetType == TargetType.FusionTower)
					OnFusionTowerCubesDamaged(shooterId, hitPlayerId, hit);
				else
					OnTeamBaseCubesDamaged(shooterId, hitPlayerId, hit);
				break;
		}
	}

	/// <summary>
	/// A player left the match with the robot still in it.
	/// </summary>
	public void OnSpawnedOut(int playerId, string playerName, NetworkMachineManager machineManager)
	{
		OnMachineDestroyed(playerId);
	}

	public void MachineTeleportingAnimation(int playerId)
	{
		OnMachineDestroyed(playerId);
	}

	public void LocalPlayerSelfDestructed(int playerId)
	{
		OnLocalPlayerSelfDestructs();
		OnMachineDestroyed(playerId);
	}
}
