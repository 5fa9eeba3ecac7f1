using System.Collections.Generic;

/// <summary>
/// The name of each player in this battle, by player id.
/// </summary>
public sealed class PlayerNamesContainer
{
	readonly Dictionary<int, string> _names = new Dictionary<int, string>();

	public void RegisterPlayerName(int playerId, string playerName)
	{
		_names[playerId] = playerName;
	}

	public void UnregisterPlayerName(int playerId)
	{
		_names.Remove(playerId);
	}

	public string GetPlayerName(int playerId)
	{
		string playerName;
		_names.TryGetValue(playerId, out playerName);
		return playerName;
	}

	public bool IsNameRegistered(string playerName)
	{
		return _names.ContainsValue(playerName);
	}
}
