using System;
using System.Collections.Generic;
using Mothership;
using SocialServiceLayer;
using Svelto.IoC;
using Svelto.ServiceLayer;

/// <summary>
/// The player's friends list: loads it from the social service, sends friend invites, keeps the
/// friends panel in step, and opens private chats and platoon invites with friends.
/// </summary>
internal sealed class FriendManager : IInitialize
{
	const string FRIEND_CHAT_PREFIX = "FriendChat.";

	/// <summary>
	/// Open private chats: friend name to chat room name. Kept across scenes.
	/// </summary>
	public static Dictionary<string, string> _privateChats = new Dictionary<string, string>();

	readonly List<Friend> _friends = new List<Friend>();
	FriendLayout _layout;

	[Inject(true)]
	internal ISocialRequestFactory socialRequestFactory { private get; set; }

	[Inject(true)]
	internal ChatController chatController { private get; set; }

	[Inject(true)]
	internal PlatoonPresenter platoonPresenter { private get; set; }

	public event Action OnFriendsListChange = delegate { };
	public event Action OnFriendsOnLineStatusChanged = delegate { };
	public event Action<string> OnFriendsInviteReceived = delegate { };
	public event Action<string> OnFriendsInviteRemoved = delegate { };

	/// <summary>
	/// False until the friends list has loaded, and again after a request fails.
	/// </summary>
	public bool IsConnected { get; private set; }

	/// <summary>
	/// The same name on both sides: the two player names in order.
	/// </summary>
	public static string GetChatRoomName(string friend)
	{
		string me = PlayerIOUtility.Instance.MyPlayerName;
		return string.CompareOrdinal(me, friend) < 0
			? FRIEND_CHAT_PREFIX + me + "." + friend
			: FRIEND_CHAT_PREFIX + friend + "." + me;
	}

	public void OnDependenciesInjected()
	{
		IGetFriendListRequest request = socialRequestFactory.Create<IGetFriendListRequest>();
		request.SetAnswer(new ServiceAnswer<IList<Friend>>(SetFriends, OnRequestFailed)).Execute();
	}

	public void RegisterLayout(FriendLayout layout)
	{
		_layout = layout;
		_layout.SetFriendStatus(_friends);
	}

	public void DeregisterLayout()
	{
		_layout = null;
	}

	public bool IsFriendOnLine(string playerName)
	{
		Friend friend = Find(playerName);
		return friend != null && friend.InviteStatus == FriendInviteStatus.Accepted && friend.IsOnline;
	}

	public void InviteUser(string playerName)
	{
		socialRequestFactory.Create<IInviteFriendRequest, string>(playerName)
			.SetAnswer(new ServiceAnswer<IList<Friend>>(SetFriends, OnRequestFailed)).Execute();
	}

	/// <summary>
	/// Inviting back the player who sent the invite makes them friends.
	/// </summary>
	public void AcceptInvite(string playerName)
	{
		InviteUser(playerName);
	}

	public void DeclineInvite(string playerName)
	{
		RemoveFromList(playerName);
	}

	public void RemoveFriend(string playerName)
	{
		RemoveFromList(playerName);
	}

	public void CancelFriend(string playerName)
	{
		RemoveFromList(playerName);
	}

	public void StartChat(string playerName)
	{
		string roomName = GetChatRoomName(playerName);
		_privateChats[playerName] = roomName;
		chatController.JoinFriendChat(playerName, roomName, true);
	}

	public void SendPlatoonInvite(string playerName)
	{
		platoonPresenter.SendPlatoonInvite(playerName);
	}

	public void ShowPlatoonPanel()
	{
		platoonPresenter.ShowPlatoonPanel();
	}

	void SetFriends(IList<Friend> friends)
	{
		IsConnected = true;
		List<string> pendingBefore = PendingInvites(_friends);
		_friends.Clear();
		_friends.AddRange(friends);
		List<string> pendingNow = PendingInvites(_friends);

		for (int i = 0; i < pendingNow.Count; i++)
		{
			if (!pendingBefore.Contains(pendingNow[i]))
				OnFriendsInviteReceived(pendingNow[i]);
		}
		for (int i = 0; i < pendingBefore.Count; i++)
		{
			if (!pendingNow.Contains(pendingBefore[i]))
				OnFriendsInviteRemoved(pendingBefore[i]);
		}
		Refresh();
	}

	static List<string> PendingInvites(List<Friend> friends)
	{
		List<string> pending = new List<string>();
		for (int i = 0; i < friends.Count; i++)
		{
			if (friends[i].InviteStatus == FriendInviteStatus.InvitePending)
				pending.Add(friends[i].Name);
		}
		return pending;
	}

	void RemoveFromList(string playerName)
	{
		Friend friend = Find(playerName);
		if (friend == null)
			return;

		_friends.Remove(friend);
		if (friend.InviteStatus == FriendInviteStatus.InvitePending)
			OnFriendsInviteRemoved(playerName);
		Refresh();
	}

	void Refresh()
	{
		if (_layout != null)
			_layout.SetFriendStatus(_friends);
		OnFriendsListChange();
		OnFriendsOnLineStatusChanged();
	}

	Friend Find(string playerName)
	{
		for (int i = 0; i < _friends.Count; i++)
		{
			if (_friends[i].Name == playerName)
				return _friends[i];
		}
		return null;
	}

	void OnRequestFailed(ServiceBehaviour behaviour)
	{
		IsConnected = ((SocialServiceBehaviour)behaviour).ReasonCode != SocialReasonCode.NO_CONNECTION;
		if (_layout != null)
			_layout.ShowError(behaviour.errorBody);
	}
}
