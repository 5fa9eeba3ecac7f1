using System.Collections.Generic;
using Svelto.DataStructures;

/// <summary>
/// Which players, bases and towers are alive, by target type.
/// </summary>
public sealed class LivePlayersContainer
{
	readonly Dictionary<int, FasterList<int>> _livePlayers = new Dictionary<int, FasterList<int>>();

	public void MarkAsLive(TargetType type, int id)
	{
		FasterList<int> live = GetLivePlayersByTypeInt(type);
		if (!live.Contains(id))
			live.Add(id);
	}

	public void MarkAsDead(TargetType type, int id)
	{
		GetLivePlayersByTypeInt(type).Remove(id);
	}

	public bool IsPlayerAlive(TargetType type, int id)
	{
		return GetLivePlayersByTypeInt(type).Contains(id);
	}

	public bool IsPlayerDead(TargetType type, int id)
	{
		return !IsPlayerAlive(type, id);
	}

	public List<int> GetLivePlayers(TargetType type)
	{
		return new List<int>(GetLivePlayersByTypeInt(type));
	}

	public FasterList<int> GetLivePlayersByTypeInt(TargetType type)
	{
		FasterList<int> live;
		if (!_livePlayers.TryGetValue((int)type, out live))
		{
			live = new FasterList<int>();
			_livePlayers.Add((int)type, live);
		}
		return live;
	}
}
