using System.Collections.Generic;

/// <summary>
/// Team of every registered player, base and tower, by target type and id, plus which player id
/// is the local one.
/// </summary>
internal sealed class PlayerTeamsContainer
{
	public const int NO_TEAM = -1;

	readonly Dictionary<TargetType, Dictionary<int, int>> _teams = new Dictionary<TargetType, Dictionary<int, int>>();
	bool _localIdSet;

	public int localPlayerId { get; private set; }

	public void SetLocalId(int playerId)
	{
		localPlayerId = playerId;
		_localIdSet = true;
	}

	public bool OwnIdIsRegistered()
	{
		return _localIdSet && GetTeams(TargetType.Player).ContainsKey(localPlayerId);
	}

	public void RegisterPlayerTeam(TargetType type, int id, int team)
	{
		GetTeams(type)[id] = team;
	}

	public void UnregisterPlayerTeam(TargetType type, int id)
	{
		GetTeams(type).Remove(id);
	}

	public void ChangePlayerTeam(TargetType type, int id, int newTeam)
	{
		GetTeams(type)[id] = newTeam;
	}

	/// <summary>
	/// NO_TEAM for an id that was never registered.
	/// </summary>
	public int GetPlayerTeam(TargetType type, int id)
	{
		int team;
		if (GetTeams(type).TryGetValue(id, out team))
			return team;
		return NO_TEAM;
	}

	public int GetMyTeam()
	{
		return GetPlayerTeam(TargetType.Player, localPlayerId);
	}

	public bool IsMe(int id, TargetType type)
	{
		return type == TargetType.Player && _localIdSet && id == localPlayerId;
	}

	public bool IsMyTeam(int team)
	{
		return team == GetMyTeam();
	}

	public bool IsOnMyTeam(TargetType type, int id)
	{
		return GetPlayerTeam(type, id) == GetMyTeam();
	}

	public bool IsOnEnemyTeam(TargetType type, int id)
	{
		return !IsOnMyTeam(type, id);
	}

	public bool ArePlayersOnTheSameTeam(TargetType type, int idA, int idB)
	{
		return ArePlayersOnTheSameTeam(type, idA, type, idB);
	}

	public bool ArePlayersOnTheSameTeam(TargetType typeA, int idA, TargetType typeB, int idB)
	{
		return GetPlayerTeam(typeA, idA) == GetPlayerTeam(typeB, idB);
	}

	public bool TeamExists(TargetType type, int team)
	{
		return GetTeams(type).ContainsValue(team);
	}

	public int GetPlayersCountOnTeam(TargetType type, int team)
	{
		int count = 0;
		foreach (int playerTeam in GetTeams(type).Values)
			if (playerTeam == team)
				count++;
		return count;
	}

	public List<int> GetPlayersOnTeam(TargetType type, int team)
	{
		List<int> players = new List<int>();
		foreach (KeyValuePair<int, int> pair in GetTeams(type))
			if (pair.Value == team)
				players.Add(pair.Key);
		return players;
	}

	public List<int> GetPlayersOnAllyTeam(TargetType type)
	{
		return GetPlayersOnTeam(type, GetMyTeam());
	}

	public List<int> GetPlayersOnEnemyTeam(TargetType type)
	{
		int myTeam = GetMyTeam();
		List<int> players = new List<int>();
		foreach (KeyValuePair<int, int> pair in GetTeams(type))
			if (pair.Value != myTeam)
				players.Add(pair.Key);
		return players;
	}

	Dictionary<int, int> GetTeams(TargetType type)
	{
		Dictionary<int, int> teams;
		if (!_teams.TryGetValue(type, out teams))
		{
			teams = new Dictionary<int, int>();
			_teams.Add(type, teams);
		}
		return teams;
	}
}
