/*
 * Pairs a user name with that user's friend list in one read-only value.
 */
using System.Collections.Generic;

internal struct FriendListUpdate
{
	public readonly string user;
	public readonly IList<Friend> friendList;
	public FriendListUpdate(string user, IList<Friend> friendList)
	{
		this.user = user;
		this.friendList = friendList;
	}
}
