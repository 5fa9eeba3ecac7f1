using System.Collections.Generic;
using CustomClasses.Simulation;
using Framework.Tick;
using Riptide;
using Simulation;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;

/// <summary>
/// Adds up the damage the local player deals that counts for a bonus (per enemy, per robot) and
/// reports it with bonusEvent every FLUSH_INTERVAL seconds.
/// </summary>
internal abstract class DamageBonusManager : IInitialize, IWaitForFrameworkDestruction, ITickable
{
	const float FLUSH_INTERVAL = 1f;

	[Inject(true)] internal DestructionReporter destructionReporter { private get; set; }
	[Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private protected get; set; }
	[Inject(true)] internal MachinesContainer machinesContainer { private get; set; }
	[Inject(true)] internal INetworkEventManagerClient eventManagerClient { private get; set; }

	Dictionary<int, Dictionary<uint, uint>> _damageDealt = new Dictionary<int, Dictionary<uint, uint>>();
	float _timeToFlush = FLUSH_INTERVAL;

	protected abstract NetworkEvents.NetworkEvent bonusEvent { get; }

	/// <summary>
	/// Sees every damage report; true when this damage counts for the bonus.
	/// </summary>
	protected abstract bool CountsForBonus(int shooterId, int hitPlayerId);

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

		eventManagerClient.SendEventToServer(bonusEvent, new DefendTheBaseBonusRequestDependency(_damageDealt), MessageSendMode.Reliable);
		_damageDealt = new Dictionary<int, Dictionary<uint, uint>>();
	}

	void HandleOnCubesDestroyed(int shooterId, int hitPlayerId, FasterList<InstantiatedCube> cubes, bool isMachineDestroyed)
	{
		HandleOnCubesDamaged(shooterId, hitPlayerId, cubes);
	}

	void HandleOnCubesDamaged(int shooterId, int hitPlayerId, FasterList<InstantiatedCube> cubes)
	{
		if (!CountsForBonus(shooterId, hitPlayerId))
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
