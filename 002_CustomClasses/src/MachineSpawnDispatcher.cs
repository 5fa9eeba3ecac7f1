using System;
using Simulation;
using Svelto.IoC;

/// <summary>
/// Tells listeners when robots, bases and towers spawn, respawn and leave, and when the server
/// schedules a player's respawn.
/// </summary>
internal sealed class MachineSpawnDispatcher
{
	public delegate void OnSpawnIn(SpawnInParamaters parameters);
	public delegate void OnSpawnOut(SpawnOutParamaters parameters);

	public event OnSpawnIn onSpawnedIn = delegate { };
	public event OnSpawnIn onAfterSpawnedIn = delegate { };
	public event OnSpawnIn onRespawnedIn = delegate { };
	public event OnSpawnOut onSpawnedOut = delegate { };
	public event OnSpawnOut onAfterSpawnedOut = delegate { };
	public event Action<TargetType, int, int, PreloadedMachine> OnEntitySpawnedIn = delegate { };
	public event Action<TargetType, int, int> OnEntityRespawnedIn = delegate { };
	public event Action<int> onLocalPlayerReadyToRespawn = delegate { };
	public event Action<int, double> onRespawnScheduled = delegate { };

	[Inject(true)]
	internal LivePlayersContainer livePlayersContainer { private get; set; }
	[Inject(true)]
	internal MachineRootContainer machineRootContainer { private get; set; }
	[Inject(true)]
	internal NetworkMachineManager machineManager { private get; set; }

	public void RaisePlayerSpawnedIn(int playerId, int machineId, int teamId, string playerName, PreloadedMachine preloadedMachine)
	{
		SpawnInParamaters parameters = new SpawnInParamaters(playerId, machineId, teamId, playerName, preloadedMachine);
		onSpawnedIn(parameters);
		onAfterSpawnedIn(parameters);
	}

	public void RaisePlayerRespawnedIn(int playerId, int machineId, int teamId, string playerName, PreloadedMachine preloadedMachine)
	{
		onRespawnedIn(new SpawnInParamaters(playerId, machineId, teamId, playerName, preloadedMachine));
	}

	public void RaisePlayerSpawnedOut(int playerId, int machineId, string playerName)
	{
		SpawnOutParamaters parameters = new SpawnOutParamaters(playerId, machineId, playerName, livePlayersContainer, machineRootContainer, machineManager);
		onSpawnedOut(parameters);
		onAfterSpawnedOut(parameters);
	}

	public void RaiseEntitySpawnedIn(TargetType type, int id, int teamId, PreloadedMachine preloadedMachine)
	{
		OnEntitySpawnedIn(type, id, teamId, preloadedMachine);
	}

	public void RaiseEntityRespawnedIn(TargetType type, int id, int teamId)
	{
		OnEntityRespawnedIn(type, id, teamId);
	}

	public void RaiseLocalPlayerReadyToRespawn(int playerId)
	{
		onLocalPlayerReadyToRespawn(playerId);
	}

	/// <summary>
	/// networkTime is in the NetworkTime clock.
	/// </summary>
	public void ScheduleRespawnAt(int playerId, double networkTime)
	{
		onRespawnScheduled(playerId, networkTime);
	}

	public void ScheduleRespawnIn(int playerId, double seconds)
	{
		ScheduleRespawnAt(playerId, NetworkTime.Time + seconds);
	}
}
