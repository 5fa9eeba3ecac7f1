using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// The players of the game server connection: which player id each network sender is. A sender
/// that is a number is the player id itself.
/// </summary>
public sealed class NetworkClientPool
{
	readonly Dictionary<object, int> _playerIdBySender = new Dictionary<object, int>();
	readonly List<int> _playerIds = new List<int>();

	public int GetPlayerId<T>(T sender)
	{
		int playerId;
		if (_playerIdBySender.TryGetValue(sender, out playerId))
			return playerId;

		playerId = Convert.ToInt32(sender);
		_playerIdBySender.Add(sender, playerId);
		if (!_playerIds.Contains(playerId))
			_playerIds.Add(playerId);
		return playerId;
	}

	public ReadOnlyCollection<int> GetPlayerIds()
	{
		return _playerIds.AsReadOnly();
	}
}
