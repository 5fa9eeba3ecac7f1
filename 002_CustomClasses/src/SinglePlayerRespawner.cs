using System.Collections;
using Simulation;
using Svelto.Context;
using Svelto.IoC;

/// <summary>
/// Single-player has no server to grant respawns: the local robot comes back on its own
/// RESPAWN_DELAY seconds after it was killed or self-destructed, at a free spawn point of the player's team, with
/// spawn protection.
/// </summary>
internal sealed class SinglePlayerRespawner : IInitialize, IWaitForFrameworkDestruction
{
	const double RESPAWN_DELAY = 6.0;
	const double PROTECTION_TIME = 11;
	const int PLAYER_TEAM_ID = 0;

	[Inject(true)] internal DestructionReporter destructionReporter { private get; set; }
	[Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
	[Inject(true)] internal MachineSpawnDispatcher spawnDispatcher { private get; set; }
	[Inject(true)] internal MachineRespawner machineRespawner { private get; set; }
	[Inject(true)] internal ISpawnPointManager spawnPointManager { private get; set; }
	[Inject(true)] internal MachinePreloader machinePreloader { private get; set; }

	public void OnDependenciesInjected()
	{
		destructionReporter.OnMachineKilled += HandleOnMachineKilled;
		destructionReporter.OnLocalPlayerSelfDestructs += HandleOnLocalPlayerSelfDestructs;
	}

	public void OnFrameworkDestroyed()
	{
		destructionReporter.OnMachineKilled -= HandleOnMachineKilled;
		destructionReporter.OnLocalPlayerSelfDestructs -= HandleOnLocalPlayerSelfDestructs;
	}

	void HandleOnLocalPlayerSelfDestructs()
	{
		HandleOnMachineKilled(playerTeamsContainer.localPlayerId, playerTeamsContainer.localPlayerId);
	}

	void HandleOnMachineKilled(int ownerId, int shooterId)
	{
		if (!playerTeamsContainer.IsMe(ownerId, TargetType.Player))
			return;

		spawnDispatcher.ScheduleRespawnIn(ownerId, RESPAWN_DELAY);
		TaskRunner.Instance.Run(RespawnAfterDelay(ownerId));
	}

	IEnumerator RespawnAfterDelay(int playerId)
	{
		yield return WaitCache.GetWait((float)RESPAWN_DELAY);

		// The battle scene may have been left during the wait.
		if (FrameworkInfo.isClosing)
			yield break;

		bool megabot = machinePreloader.GetPreloadedMachine(LobbyClientUnity.PlayerName, 0).hasMegaseat;
		SpawningPoint spawnPoint = spawnPointManager.GetNextFreeSpawnPoint(PLAYER_TEAM_ID, megabot);
		machineRespawner.StartRespawn(new SpawnPointDependency(spawnPoint.transform.position, spawnPoint.transform.rotation, playerId, PROTECTION_TIME), true);
	}
}
