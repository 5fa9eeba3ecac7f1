/*
 * Counts kills in a singleplayer match and uses them, with the local player's overclock level, to
 * grant clock cycles to machines not owned by the local player. OnDependenciesInjected requests
 * SingleplayerData for the player's tier. Only when that answer arrives are the destruction and
 * spawn handlers subscribed, so isReady and the escalator methods depend on it.
 * OnFrameworkInitialized builds a table of clock-cycle thresholds from the overclocker levels. On
 * each non-local spawn, the escalator level picks an entry from that table, and the amount is
 * confirmed two frames later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class AIBonusManager : Svelto.Context.IWaitForFrameworkInitialization, Svelto.Context.IWaitForFrameworkDestruction, Svelto.IoC.IInitialize
{
	internal bool isReady => _spData != null;
	internal int localPlayerKills { get; private set; }
	internal int nonLocalPlayerKills { get; private set; }

	[Svelto.IoC.Inject(true)] internal DestructionReporter destructionReporter { private get; set; }
	[Svelto.IoC.Inject(true)] internal MachineSpawnDispatcher spawnDispatcher { private get; set; }
	[Svelto.IoC.Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
	[Svelto.IoC.Inject(true)] internal Svelto.Command.ICommandFactory commandFactory { private get; set; }
	[Svelto.IoC.Inject(true)] internal Svelto.ServiceLayer.IServiceRequestFactory serviceFactory { private get; set; }
	[Svelto.IoC.Inject(true)] internal Simulation.OverclockerAdvancementManager overclockerAdvancementManager { private get; set; }
	[Svelto.IoC.Inject(true)] internal Simulation.OverclockerData overclockerData { private get; set; }


	public void OnFrameworkInitialized()
	{
		// Built once with empty fields and reused; SetFields overwrites every field before each
		// Execute.
		_cachedSendClockCyclesBonusRequestCommand = commandFactory.Build<Simulation.SendClockCyclesBonusRequestCommand>(new Simulation.SendClockCyclesBonusRequestCommandDependency(-1, -1, 0, Simulation.BonusType.None));
		// Index 0 holds 0, so an escalator level below 1 awards nothing. Entry i+1 is one more
		// than the cycles required by the i-th level key, in the order GetAllOverclockerLevelKeys
		// returns them.
		_clockCyclesData = new List<uint>
		{
			0
		};
		List<uint> ocLevels = Enumerable.ToList(overclockerData.GetAllOverclockerLevelKeys());
		for (int i = 0; i < ocLevels.Count; i++)
		{
			uint level = ocLevels[i];
			OverclockerLevelData dat = overclockerData.GetOverclockerData(level);
			_clockCyclesData.Add(dat.clockCyclesRequired + 1);
		}
	}

	void OnMachineSpawnedIn(SpawnInParamaters data)
	{
		// The local player's own machine gets nothing, and nothing is awarded at all while
		// overclocker advancement is disabled.
		if (playerTeamsContainer.IsMe(data.playerId, TargetType.Player) || !overclockerAdvancementManager.IsEnabled())
		{
			return;
		}

		// The amount is fixed at spawn time from the current kills; only its confirmation is
		// deferred.
		uint claimedCyclesDelayed = CalculateClockCyclesForAI();
		TaskRunner.Instance.Run(OverclockAfterDelayTask(data.playerId, claimedCyclesDelayed));
	}

	IEnumerator OverclockAfterDelayTask(int id, uint awardedCC)
	{
		yield return WaitCache.WaitForEndOfFrame();
		yield return WaitCache.WaitForEndOfFrame();

		overclockerAdvancementManager.AwardedClockCyclesConfirmed(id, awardedCC);
	}

	public void OnFrameworkDestroyed()
	{
		// These handlers were subscribed only in the data-load answer.
		destructionReporter.OnAnyPlayerCubesDestroyed -= HandleDamageClockCyclesForAI;
		destructionReporter.OnMachineKilled -= OnMachineKilled;
		spawnDispatcher.onSpawnedIn -= OnMachineSpawnedIn;
	}


	/// <summary>
	/// Kills by the local player always count. Other shooters count only in team mode, so elsewhere
	/// nonLocalPlayerKills stays 0.
	/// </summary>
	void OnMachineKilled(int ownerId, int shooterId)
	{
		if (shooterId == playerTeamsContainer.localPlayerId)
		{
			++localPlayerKills;
			Utility.Console.LogWarning(string.Format("Local player {0} scored a kill. Kills: {1}. Total: {2}", shooterId, localPlayerKills, nonLocalPlayerKills + localPlayerKills));
			return;
		}

		if (Config.Current.PracticeMode.NewSingleplayerIsTeamMode)
		{
			++nonLocalPlayerKills;
			Utility.Console.LogWarning(string.Format("Non-Local player {0} scored a kill. Kills: {1}. Total: {2}", shooterId, nonLocalPlayerKills, nonLocalPlayerKills + localPlayerKills));
		}
	}

	/// <summary>
	/// Example: level 2.7 floors to 2 and returns entry 2, one more than the second level's
	/// requirement. Negative levels clamp to 0 and high ones to the last entry.
	/// </summary>
	uint CalculateClockCyclesForAI()
	{
		float level = GetOverclockEscalatorLevel();
		int oclevel = Mathf.FloorToInt(level);
		oclevel = Mathf.Clamp(oclevel, 0, _clockCyclesData.Count - 1);

		return _clockCyclesData[oclevel];
	}

	/// <summary>
	/// Result is ((ocLevel-1)*e[1] + localKills*e[0] + nonLocalKills*e[0]*0.6) * mod, where mod is
	/// e[4] above tier 10 and otherwise 1. Example: OC level 1, e[0]=0.5, 4 local and 2 other
	/// kills, mod 1 gives 0 + 2 + 0.6 = 2.6. Needs _spData loaded (isReady).
	/// </summary>
	internal float GetOverclockEscalatorLevel()
	{
		float progressMod = 1;
		if (LobbyClientUnity.GetMyTier() > 10)
		{
			progressMod = _spData.escalatorData[4];
		}

		// Shifted so that OC level 1 contributes zero.
		uint overclockLevel = overclockerAdvancementManager.GetPlayerOCLevel(playerTeamsContainer.localPlayerId) - 1;

		float escalatorLevel = (overclockLevel * _spData.escalatorData[1] * progressMod);
		escalatorLevel += localPlayerKills * _spData.escalatorData[0] * progressMod;
		escalatorLevel += nonLocalPlayerKills * 1 * _spData.escalatorData[0] * progressMod * 0.6f;

		return escalatorLevel;
	}

	/// <summary>
	/// Same shape as GetOverclockEscalatorLevel, but uses e[3] per OC level, e[2] per kill, e[5] as
	/// the high-tier modifier and 0.4 as the weight for other players' kills.
	/// </summary>
	internal float GetEnemyMachineEscalatorLevel()
	{
		float progressMod = 1;
		if (LobbyClientUnity.GetMyTier() > 10)
		{
			progressMod = _spData.escalatorData[5];
		}

		uint overclockLevel = overclockerAdvancementManager.GetPlayerOCLevel(playerTeamsContainer.localPlayerId) - 1;

		float escalatorLevel = (overclockLevel * _spData.escalatorData[3] * progressMod);
		escalatorLevel += localPlayerKills * _spData.escalatorData[2] * progressMod;
		escalatorLevel += nonLocalPlayerKills * 1 * _spData.escalatorData[2] * progressMod * 0.4f;

		return escalatorLevel;
	}

	private void HandleDamageClockCyclesForAI(int shooterId, int ownerId, Svelto.DataStructures.FasterList<InstantiatedCube> damagedCubes, bool machineDestroyed)
	{
		// Only damage not dealt by the local player counts. The cpuRating of every damaged cube is
		// summed, and a total of zero sends no request.
		if (playerTeamsContainer.localPlayerId != shooterId)
		{
			uint cc = 0;
			foreach (InstantiatedCube cube in damagedCubes)
			{
				cc += cube.persistentCubeData.cpuRating;
			}

			if (cc != 0)
			{
				_cachedSendClockCyclesBonusRequestCommand.SetFields(shooterId, playerTeamsContainer.localPlayerId, cc, Simulation.BonusType.DestroyedCubes);
				_cachedSendClockCyclesBonusRequestCommand.Execute();
			}
		}
	}

	/// <summary>
	/// If data is already loaded, the action runs immediately. Otherwise it waits, runs once on
	/// load, and is then cleared.
	/// </summary>
	internal void AddDataLoadedListener(Action<SingleplayerData> action)
	{
		if (_spData != null)
		{
			action(_spData);
			return;
		}

		_onDataLoaded += action;
	}

	public void OnDependenciesInjected()
	{
		var loadSingleplayerDataRequest = serviceFactory.Create<ILoadSingleplayerDataRequest, int>((int)LobbyClientUnity.GetMyTier());
		loadSingleplayerDataRequest.SetAnswer(new Svelto.ServiceLayer.ServiceAnswer<SingleplayerData>(delegate(SingleplayerData spData)
		{
			_spData = spData;
			if (_onDataLoaded != null)
			{
				_onDataLoaded(_spData);
				_onDataLoaded = null;
			}

			destructionReporter.OnAnyPlayerCubesDestroyed += HandleDamageClockCyclesForAI;
			destructionReporter.OnMachineKilled += OnMachineKilled;
			spawnDispatcher.onSpawnedIn += OnMachineSpawnedIn;
		}
		));
		loadSingleplayerDataRequest.Execute();
	}

	event Action<SingleplayerData> _onDataLoaded;
	SingleplayerData _spData;

	List<uint> _clockCyclesData = new List<uint>();

	Simulation.SendClockCyclesBonusRequestCommand _cachedSendClockCyclesBonusRequestCommand;
}
