using System.Collections.Generic;

/// <summary>
/// The machine updater of each remote player's machines, by player id and machine id.
/// </summary>
public sealed class MachineTimeManager
{
	readonly Dictionary<int, Dictionary<int, IMachineUpdater>> _updaters = new Dictionary<int, Dictionary<int, IMachineUpdater>>();

	public void RegisterUpdater(int playerId, int machineId, IMachineUpdater updater)
	{
		Dictionary<int, IMachineUpdater> updaters;
		if (!_updaters.TryGetValue(playerId, out updaters))
		{
			updaters = new Dictionary<int, IMachineUpdater>();
			_updaters.Add(playerId, updaters);
		}
		updaters[machineId] = updater;
	}

	public void UnregisterUpdater(int playerId)
	{
		_updaters.Remove(playerId);
	}
}
