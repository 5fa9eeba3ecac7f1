using System.Collections.Generic;
using CustomClasses.Simulation;
using Framework.Tick;
using Riptide;
using Simulation;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;

/// <summary>
/// Adds up the damage the local player deals to enemies that hit one of the player's team-mates in
/// the last PROTECTION_WINDOW seconds (per enemy, per robot), and reports it for the
/// protect-a-team-mate bonus every FLUSH_INTERVAL seconds, in the same layout as the
/// defend-the-base report.
/// </summary>
internal sealed class ProtectTeamMateBonusManager : IInitialize, IWaitForFrameworkDestruction, ITickable
{
	const float FLUSH_INTERVAL = 1f;
	const float PROTECTION_WINDOW = 5f;

	[Inject(true)] internal DestructionReporter destructionReporter { private get; set; }
	[Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
	[Inject(true)] internal MachinesContainer machinesContainer { private get; set; }
	[Inject(true)] internal INetworkEventManagerClient eventManagerClient { private get; set; }

	readonly Dictionary<int, float> _lastHitOnTeamMate = new Dictionary<int, float>();
	Dictionary<int, Dictionary<uint, uint>> _damageDealt = new Dictionary<int, Dictionary<uint, uint>>();
	float _timeToFlush = FLUSH_INTERVAL;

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

		eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.ProtectTeamMateBonusRequest, new DefendTheBaseBonusRequestDependency(_damageDealt), MessageSendMode.Reliable);
		_damageDealt = new Dictionary<int, Dictionary<uint, uint>>();
	}

	void HandleOnCubesDestroyed(int shooterId, int hitPlayerId, FasterList<InstantiatedCube> cubes, bool isMachineDestroyed)
	{
		HandleOnCubesDamaged(shooterId, hitPlayerId, cubes);
	}

	void HandleOnCubesDamaged(int shooterId, int hitPlayerId, FasterList<InstantiatedCube> cubes)
	{
		bool shooterIsEnemy = !playerTeamsContainer.IsOnMyTeam(TargetType.Player, shooterId);
		bool hitIsTeamMate = playerTeamsContainer.IsOnMyTeam(TargetType.Player, hitPlayerId) && !playerTeamsContainer.IsMe(hitPlayerId, TargetType.Player);
		if (shooterIsEnemy && hitIsTeamMate)
		{
			_lastHitOnTeamMate[shooterId] = TimeC.timeSinceLevelLoad;
			return;
		}

		float lastHit;
		if (!playerTeamsContainer.IsMe(shooterId, TargetType.Player) || !_lastHitOnTeamMate.TryGetValue(hitPlayerId, out lastHit)
			|| TimeC.timeSinceLevelLoad - lastHit > PROTECTION_WINDOW)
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
