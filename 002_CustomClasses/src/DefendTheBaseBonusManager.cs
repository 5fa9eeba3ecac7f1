using System.Collections.Generic;
using CustomClasses.Simulation;
using Framework.Tick;
using Riptide;
using Simulation;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;

/// <summary>
/// While the server says the local player's base is threatened, adds up the damage the local
/// player deals to enemy robots (per enemy, per robot) and reports it for the defend-the-base bonus
/// every FLUSH_INTERVAL seconds.
/// </summary>
internal sealed class DefendTheBaseBonusManager : IInitialize, IWaitForFrameworkDestruction, ITickable
{
	const float FLUSH_INTERVAL = 1f;

	[Inject(true)] internal DestructionReporter destructionReporter { private get; set; }
	[Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
	[Inject(true)] internal MachinesContainer machinesContainer { private get; set; }
	[Inject(true)] internal INetworkEventManagerClient eventManagerClient { private get; set; }

	Dictionary<int, Dictionary<uint, uint>> _damageDealt = new Dictionary<int, Dictionary<uint, uint>>();
	bool _isBaseThreatened;
	float _timeToFlush = FLUSH_INTERVAL;

	public void EnteredThreateningBaseArea()
	{
		_isBaseThreatened = true;
	}

	public void ExitedThreateningBaseArea()
	{
		_isBaseThreatened = false;
	}

	public void OnDependenciesInjected()
	{
		destructionReporter.OnAnyPlayerCubesDestroyed += HandleOnCubesDestroyed;
		destructionReporter.OnAnyPlayerCubesDamaged += HandleOnCubesDamaged;
	}

	public void OnFrameworkDestroyed()
	{
		destructionReporter.OnAnyPlayerCubesDestroyed -= HandleOnCubesDestroyed;
		destructionReporter.OnAnyPlayerCubesDamaged -= HandleOnCubesDamaged;
	}

	public void Tick(float deltaSec)
	{
		_timeToFlush -= deltaSec;
		if (_timeToFlush > 0f)
			return;
		_timeToFlush = FLUSH_INTERVAL;

		if (_damageDealt.Count == 0)
			return;

		eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.DefendTheBaseBonusRequest, new DefendTheBaseBonusRequestDependency(_damageDealt), MessageSendMode.Reliable);
		_damageDealt = new Dictionary<int, Dictionary<uint, uint>>();
	}

	void HandleOnCubesDestroyed(int shooterId, int hitPlayerId, FasterList<InstantiatedCube> cubes, bool isMachineDestroyed)
	{
		HandleOnCubesDamaged(shooterId, hitPlayerId, cubes);
	}

	void HandleOnCubesDamaged(int shooterId, int hitPlayerId, FasterList<InstantiatedCube> cubes)
	{
		if (!_isBaseThreatened || !playerTeamsContainer.IsMe(shooterId, TargetType.Player) || playerTeamsContainer.IsOnMyTeam(TargetType.Player, hitPlayerId))
			return;

		Dictionary<uint, uint> perMachine;
		if (!_damageDealt.TryGetValue(hitPlayerId, out perMachine))
		{
			perMachine = new Dictionary<uint, uint>();
			_damageDealt.Add(hitPlayerId, perMachine);
		}

		uint machineId = (uint)machinesContainer.GetActiveMachineId(TargetType.Player, hitPlayerId);
		uint damage;
		perMachine.TryGetValue(machineId, out damage);
		for (int i = 0; i < cubes.Count; i++)
			damage += (uint)cubes[i].lastDamageApplied;
		perMachine[machineId] = damage;
	}
}
