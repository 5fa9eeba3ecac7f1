using System.Collections.Generic;
using Framework.Tick;
using Riptide;
using Simulation;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;

/// <summary>
/// Adds up the cubes the local player brings back on team-mates' robots (per team-mate: how many of
/// each cube type, and their total CPU) and reports them for the heal-cubes bonus every
/// FLUSH_INTERVAL seconds.
/// </summary>
internal sealed class HealCubesBonusManager : IInitialize, IWaitForFrameworkDestruction, ITickable
{
	const float FLUSH_INTERVAL = 1f;

	[Inject(true)] internal HealingReporter healingReporter { private get; set; }
	[Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
	[Inject(true)] internal CubeRatingData cubeRatingData { private get; set; }
	[Inject(true)] internal INetworkEventManagerClient eventManagerClient { private get; set; }

	Dictionary<int, Dictionary<uint, uint>> _healedCubes = new Dictionary<int, Dictionary<uint, uint>>();
	Dictionary<int, uint> _healedCpu = new Dictionary<int, uint>();
	float _timeToFlush = FLUSH_INTERVAL;

	public void OnDependenciesInjected()
	{
		healingReporter.OnPlayerCubesRespawned += HandleOnPlayerCubesRespawned;
	}

	public void OnFrameworkDestroyed()
	{
		healingReporter.OnPlayerCubesRespawned -= HandleOnPlayerCubesRespawned;
	}

	public void Tick(float deltaSec)
	{
		_timeToFlush -= deltaSec;
		if (_timeToFlush > 0f)
			return;
		_timeToFlush = FLUSH_INTERVAL;

		if (_healedCubes.Count == 0)
			return;

		eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.HealCubesBonusRequest, new DestroyedHealedCubesBonusDependency(_healedCubes, _healedCpu), MessageSendMode.Reliable);
		_healedCubes = new Dictionary<int, Dictionary<uint, uint>>();
		_healedCpu = new Dictionary<int, uint>();
	}

	void HandleOnPlayerCubesRespawned(int shooterId, int healedPlayerId, FasterList<InstantiatedCube> cubes, TargetType shooterTargetType)
	{
		if (shooterTargetType != TargetType.Player || healedPlayerId == shooterId || !playerTeamsContainer.IsMe(shooterId, TargetType.Player))
			return;

		Dictionary<uint, uint> perType;
		if (!_healedCubes.TryGetValue(healedPlayerId, out perType))
		{
			perType = new Dictionary<uint, uint>();
			_healedCubes.Add(healedPlayerId, perType);
		}

		uint cpu;
		_healedCpu.TryGetValue(healedPlayerId, out cpu);
		for (int i = 0; i < cubes.Count; i++)
		{
			CubeTypeID cubeType = cubes[i].persistentCubeData.cubeType;
			uint count;
			perType.TryGetValue(cubeType.ID, out count);
			perType[cubeType.ID] = count + 1;
			cpu += cubeRatingData.GetCubeCPURating(cubeType);
		}
		_healedCpu[healedPlayerId] = cpu;
	}
}
