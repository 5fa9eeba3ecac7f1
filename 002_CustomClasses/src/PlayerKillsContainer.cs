using System.Collections.Generic;

/// <summary>
/// Each player's kill count in this battle.
/// </summary>
public sealed class PlayerKillsContainer
{
	readonly Dictionary<int, int> _kills = new Dictionary<int, int>();

	public void RegisterPlayerKills(int playerId, int kills)
	{
		_kills[playerId] = kills;
	}

	public void UnregisterPlayerKills(int playerId)
	{
		_kills.Remove(playerId);
	}

	public int GetPlayerKills(int playerId)
	{
		int kills;
		_kills.TryGetValue(playerId, out kills);
		return kills;
	}
}
