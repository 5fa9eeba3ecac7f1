using System.Collections.Generic;

/// <summary>
/// The machine updater of each remote player's machines, by player id and machine id; passes
/// the measured ping on to all of them.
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

	/// <summary>
	/// Round trip time in milliseconds.
	/// </summary>
	public void SetPing(float ping)
	{
		foreach (Dictionary<int, IMachineUpdater> updaters in _updaters.Values)
		{
			foreach (IMachineUpdater updater in updaters.Values)
				updater.SetPing(ping);
		}
	}
}
