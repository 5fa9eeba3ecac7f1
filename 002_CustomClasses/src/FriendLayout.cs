/*
 * Drives the friends panel. It lists friends sorted by invite status and online state, builds
 * popup commands for each friend and turns chosen commands into FriendManager calls. It registers
 * with FriendManager after injection and deregisters on destroy. Commands that open other screens
 * set a flag; Update then starts a task that waits one frame, clears the flag and switches
 * screens. While FriendManager reports no connection, Update shows the no-connection error on
 * every frame.
 */
using System.Collections;
using System.Collections.Generic;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;

public sealed class FriendLayout : MonoBehaviour, IChainListener, IInitialize
{
	// Fields
	public UIInput _friendSearchEdit;
	public UIButton _platoonOwnerSearchButton;
	public PanelFlasher _friendNotFoundPanel;
	public FriendPlayerList _friendPlayerList;
	public UIToggle friendButton;
	/// <summary>
	/// Set by the platoon-invite and chat commands so that the screen change happens through Update
	/// rather than inside the click handler.
	/// </summary>
	private bool _queuedShowPlatoonPanel;
	private bool _queuedStartChat;
	internal enum UIState
	{
		None,
		Leader,
		Member
	}

	// Properties
	[Inject(true)]
	internal FriendManager friendManager
	{
		private get;
		set;
	}
	[Inject(true)]
	internal GUIInputController guiInputController
	{
		private get;
		set;
	}
	[Inject(true)]
	internal FriendInviteManager friendInviteManager
	{
		private get;
		set;
	}
	[Inject(true)]
	internal ChatController chatController
	{
		private get;
		set;
	}
	[Inject(true)]
	internal GenericInfoDisplay infoDisplay
	{
		private get;
		set;
	}

	// Methods
	public void OnDependenciesInjected()
	{
		friendManager.RegisterLayout(this);
		var listener = _friendSearchEdit.GetComponent<UIEventListener>();
		// Switches the shortcut mode as the search box gains or loses focus; see
		// OnSelectSearchEdit.
		listener.onSelect = OnSelectSearchEdit;
	}
	private void OnDestroy()
	{
		if (_friendSearchEdit != null)
		{
			var listener = _friendSearchEdit.GetComponent<UIEventListener>();
			if (listener != null)
			{
				listener.onSelect -= OnSelectSearchEdit;
			}
		}
		if (friendManager != null)
		{
			friendManager.DeregisterLayout();
		}
	}
	public void Listen<T>(T message)
	{
		// Only ButtonType messages are handled, and of those only InviteUser.
		if (message is ButtonType)
		{
			switch ((ButtonType)(object)message)
			{
			case ButtonType.InviteUser:
				OnInviteUserClicked();
				break;
			}
		}
	}
	internal void SetFriendStatus(IList<Friend> friends)
	{
		// Sorts a copy, so the caller's list keeps its order.
		var friendList = new List<Friend>(friends);
		_friendNotFoundPanel.gameObject.SetActive(false);
		_friendPlayerList.ClearList();
		SortPlayers(ref friendList);
		foreach (Friend friend in friendList)
		{
			_friendPlayerList.AddPlayer(friend.Name, friend.IsOnline, friend.InviteStatus, BuildCommandsForFriend(friend), OnFriendPlayerPopupItemClicked);
		}
		_friendPlayerList.UpdateMoverSize();
	}
	private void SortPlayers(ref List<Friend> members)
	{
		// Friends with different statuses are ordered by status: pending invites first, then
		// accepted friends who are online, then the remaining status checks.
		members.Sort(delegate (Friend first, Friend second)
			{
				if (first.InviteStatus != second.InviteStatus)
				{
					if (first.InviteStatus == FriendInviteStatus.InvitePending)
					{
						return -1;
					}
					if (second.InviteStatus == FriendInviteStatus.InvitePending)
					{
						return 1;
					}
					if (first.InviteStatus == FriendInviteStatus.Accepted && first.IsOnline)
					{
						return -1;
					}
					if (second.InviteStatus == FriendInviteStatus.Accepted && second.IsOnline)
					{
						return 1;
					}
					if (first.InviteStatus == 0)
					{
						return -1;
					}
					if (second.InviteStatus == FriendInviteStatus.InviteSent)
					{
						return 1;
					}
					return 0;
				}
				// Friends with the same status go online first, then by name: an online "Bo"
				// precedes an offline "Al", and two online friends compare by name.
				return (first.IsOnline == second.IsOnline) ? first.Name.CompareTo(second.Name) : ((first.IsOnline) ? (-1) : ((!second.IsOnline) ? 0 : 1));
			});
	}
	internal void SetInvite(int inviteCount, System.Action<bool> callback)
	{
		friendInviteManager.Set(inviteCount, callback);
	}
	internal void ShowError(string text)
	{
		FlashError(text);
	}
	internal void FlashError(string text)
	{
		_friendNotFoundPanel.Flash(text);
	}
	internal void FullError(string text)
	{
		// The dialog's button callback does nothing.
		var input = new GenericErrorData("FRIEND ERROR", text, "Ok", () => {});
		infoDisplay.ShowInfoDialogue(input);
	}
	internal void HideFriendPanel()
	{
		// Sends HideAPanel through a signal chain starting at this transform, then unticks the
		// friends toggle to match.
		var chain = new SignalChain(this.transform);
		chain.Send(ButtonType.HideAPanel);
		friendButton.value = false;
	}
	internal void ShowPlatoonPanel()
	{
		var chain = new SignalChain(this.transform);
		chain.Send(ButtonType.ShowAPanel);
		friendButton.value = true;
	}
	private void OnInviteUserClicked()
	{
		string user = _friendSearchEdit.value;
		// Empty search text is ignored and no invite is sent.
		if (user.Length != 0)
		{
			friendManager.InviteUser(user);
		}
	}
	private void OnPlatoonInviteClicked(string userName)
	{
		if (userName.Length != 0)
		{
			friendManager.SendPlatoonInvite(userName);
			_queuedShowPlatoonPanel = true;
		}
	}
	private void Update()
	{
		if (_queuedShowPlatoonPanel)
		{
			// After one frame the callback clears the flag, hides this panel and opens the platoon
			// panel.
			TaskRunner.Instance.Run(ShowScreenAfterDelay(delegate
			{
				_queuedShowPlatoonPanel = false;
				HideFriendPanel();
				friendManager.ShowPlatoonPanel();
			}));
		}
		if (_queuedStartChat)
		{
			TaskRunner.Instance.Run(ShowScreenAfterDelay(delegate
			{
				_queuedStartChat = false;
				guiInputController.ChangeScreenState(GuiScreens.Chat, GuiInputType.Show);
			}));
		}
		// Checked on every frame, so the error is flashed again on every frame while disconnected.
		if (!friendManager.IsConnected)
		{
			ShowError(StringTableBase<SocialStringTable>.Instance.GetReason(SocialServiceLayer.SocialReasonCode.NO_CONNECTION));
		}
	}
	private IEnumerator ShowScreenAfterDelay(System.Action callback)
	{
		yield return null;
		callback();
	}
	private void OnFriendPlayerPopupItemClicked(string name, string action)
	{
		// Action keys match those made in BuildCommandsForFriend; any other key does nothing.
		switch (action)
		{
		case "CHAT":
			// The chat screen opens later, through the queued flag in Update.
			_queuedStartChat = true;
			friendManager.StartChat(name);
			break;
		case "INVITEPLATOON":
			OnPlatoonInviteClicked(name);
			break;
		case "DECLINE":
			friendManager.DeclineInvite(name);
			break;
		case "REMOVE":
			friendManager.RemoveFriend(name);
			break;
		case "CANCEL":
			friendManager.CancelFriend(name);
			break;
		case "ACCEPT":
			friendManager.AcceptInvite(name);
			break;
		}
	}
	private void OnSelectSearchEdit(GameObject gameObj, bool selected)
	{
		// Blocks keyboard shortcuts while typing in the search box and restores GUI-only shortcuts
		// when focus leaves.
		if (selected)
		{
			guiInputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed);
		}
		else
		{
			guiInputController.SetShortCutMode(ShortCutMode.OnlyGUINoSwitching);
		}
	}
	private Dictionary<string, string> BuildCommandsForFriend(Friend member)
	{
		var outList = new Dictionary<string, string>();
		// Online accepted friends get chat, platoon invite and remove; offline accepted friends
		// get only remove. Sent invites can be cancelled, and pending ones accepted or declined.
		// Any other status gets no commands.
		switch (member.InviteStatus)
		{
		case FriendInviteStatus.Accepted:
			if (member.IsOnline)
			{
				outList.Add("CHAT", "START CHAT");
				outList.Add("INVITEPLATOON", "INVITE TO PLATOON");
			}
			outList.Add("REMOVE", "REMOVE FRIEND");
			break;
		case FriendInviteStatus.InviteSent:
			outList.Add("CANCEL", "CANCEL REQUEST");
			break;
		case FriendInviteStatus.InvitePending:
			outList.Add("ACCEPT", "ACCEPT REQUEST");
			outList.Add("DECLINE", "DECLINE REQUEST");
			break;
		}
		return outList;
	}
}
