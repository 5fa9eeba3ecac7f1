/*
 * Maps player ids to names. Registering an existing id replaces its name.
 */
using System;
using System.Collections.Generic;

sealed class TotalPlayerNamesContainer
{
	Dictionary<int, string> _playerNames = new Dictionary<int, string>();

	/// <summary>
	/// Scans every name with ordinal case-insensitive comparison; nothing stops two ids from
	/// sharing a name.
	/// </summary>
	public bool IsNameRegistered(string name)
	{
		foreach (KeyValuePair<int, string> kvp in _playerNames)
		{
			if (kvp.Value.Equals(name, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}

		return false;
	}

	public bool IsPlayerRegistered(int playerId)
	{
		return _playerNames.ContainsKey(playerId);
	}

	public void RegisterNewPlayer(int player, string name)
	{
		_playerNames[player] = name;
	}

	public bool TryGetPlayerName(int playerId, out string playerName)
	{
		return _playerNames.TryGetValue(playerId, out playerName);
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unregistered id; TryGetPlayerName avoids that.
	/// </summary>
	public string GetPlayerName(int player)
	{
		return _playerNames[player];
	}
}
