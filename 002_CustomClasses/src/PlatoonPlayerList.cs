using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The platoon panel's member list: the leader in leaderColour, the others by whether they are ready or already queued.
/// </summary>
public sealed class PlatoonPlayerList : PlayerPopupList
{
	public Color leaderColour = Color.yellow;
	public Color readyColour = Color.green;
	public Color inQueueColour = Color.grey;

	internal void AddPlayer(string playerName, PlatoonMember.Status status, bool isLeader, Dictionary<string, string> commands, Action<string, string> onCommandClicked)
	{
		Color colour = isLeader ? leaderColour : (status == PlatoonMember.Status.Ready ? readyColour : inQueueColour);
		AddRow(playerName, colour, commands, onCommandClicked);
	}
}
