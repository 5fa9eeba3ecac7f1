using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The friend panel's list, coloured by invite status and, for friends, by whether they are online.
/// mover is the scrolled widget that holds the rows; UpdateMoverSize fits it to them.
/// </summary>
public sealed class FriendPlayerList : PlayerPopupList
{
	public UIWidget mover;
	public Color onlineColour = Color.green;
	public Color offlineColour = Color.grey;
	public Color invitePendingColour = Color.yellow;
	public Color inviteSentColour = Color.white;

	internal void AddPlayer(string playerName, bool isOnline, FriendInviteStatus inviteStatus, Dictionary<string, string> commands, Action<string, string> onCommandClicked)
	{
		Color colour;
		switch (inviteStatus)
		{
		case FriendInviteStatus.InvitePending:
			colour = invitePendingColour;
			break;
		case FriendInviteStatus.InviteSent:
			colour = inviteSentColour;
			break;
		default:
			colour = isOnline ? onlineColour : offlineColour;
			break;
		}
		AddRow(playerName, colour, commands, onCommandClicked);
	}

	public void UpdateMoverSize()
	{
		if (mover != null)
			mover.height = Mathf.RoundToInt(Mathf.Abs(rowOffset.y) * rowCount);
	}
}
