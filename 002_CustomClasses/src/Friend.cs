/*
 * Holds a friend's name, online flag and invite status. Deserialize rebuilds a Friend from bytes
 * laid out as a status byte, an online byte, then the name in UTF-8.
 */
using System;

internal class Friend
{
	// Fields
	private bool online;
	private string friendName;
	private FriendInviteStatus state;

	// Properties
	public string Name
	{
		get
		{
			return friendName;
		}
	}
	public bool IsOnline
	{
		get
		{
			return online;
		}
	}
	public FriendInviteStatus InviteStatus
	{
		get
		{
			return state;
		}
	}

	// Constructors
	public Friend()
	{
		friendName = string.Empty;
	}
	public Friend(string name, FriendInviteStatus status)
	{
		friendName = name;
		state = status;
	}

	// Static methods
	public static object Deserialize(byte[] bytes)
	{
		// Arrays shorter than two bytes throw here.
		FriendInviteStatus invite = (FriendInviteStatus)bytes[0];
		bool online = Convert.ToBoolean(bytes[1]);
		// Every byte after the first two forms the name; a 7-byte array gives a 5-byte name.
		int serialLength = bytes.Length - 2;
		byte[] serial = new byte[serialLength];
		Array.Copy(bytes, 2, serial, 0, serialLength);

		string name = System.Text.Encoding.UTF8.GetString(serial);

		var friend = new Friend(name, invite);
		friend.SetOnline(online);
		
		return friend;
	}

	// Methods
	public override string ToString()
	{
		return friendName + ": " + state;
	}
	public void SetOnline(bool _online)
	{
		online = _online;
	}
	public void SetInviteStatus(FriendInviteStatus status)
	{
		state = status;
	}
}
