using System.Collections.Generic;

/// <summary>
/// The platoon the local player is in, as the social server describes it. With no platoon id
/// the player is in no platoon.
/// </summary>
internal sealed class Platoon
{
	public readonly string platoonId;
	public readonly string leader;
	public readonly uint tier;
	public readonly string idealLobby;
	public readonly int size;
	public readonly List<PlatoonMember> members;

	public bool isInPlatoon
	{
		get { return !string.IsNullOrEmpty(platoonId); }
	}

	public Platoon()
	{
		members = new List<PlatoonMember>();
	}

	public Platoon(string _platoonId, string _leader, uint _tier, string _idealLobby, int _size, List<PlatoonMember> _members)
	{
		platoonId = _platoonId;
		leader = _leader;
		tier = _tier;
		idealLobby = _idealLobby;
		size = _size;
		members = _members;
	}

	/// <summary>
	/// Null when no member has that name.
	/// </summary>
	public PlatoonMember GetMemberData(string name)
	{
		for (int i = 0; i < members.Count; i++)
			if (members[i].name == name)
				return members[i];
		return null;
	}

	/// <summary>
	/// The names of every member but the local player.
	/// </summary>
	public List<string> GetOtherPlayerNames()
	{
		List<string> names = new List<string>();
		for (int i = 0; i < members.Count; i++)
			if (members[i].name != LobbyClientUnity.PlayerName)
				names.Add(members[i].name);
		return names;
	}
}
