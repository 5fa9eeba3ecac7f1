/*
 * Platoon editor panel. After injection it registers with the platoon presenter, which feeds it
 * platoon updates, invites and errors, and it deactivates itself until shown. UpdatePlatoon picks
 * leader or member controls and rebuilds the player list with popup commands for each row. Button
 * signals arrive through Listen and popup choices through OnPlatoonPlayerPopupItemClicked, and
 * both are passed to the presenter or to chat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;

public sealed class PlatoonLayout : MonoBehaviour, IChainListener, IInitialize
{
	internal enum UIState
	{
		None,
		Leader,
		Member
	}

	public UILabel _platoonTitle;

	public UIPanel _platoonOwnerPanel;

	public UIInput _platoonOwnerSearchEdit;

	public UIButton _platoonOwnerSearchButton;

	public PanelFlasher _platoonOwnerSearchNotFoundPanel;

	public UIPanel _platoonMemberPanel;

	public UIButton _platoonMemberLeaveButton;

	public PlatoonPlayerList _platoonPlayerList;

	public UIToggle platoonButton;

	private UIState _uiState;

	[Inject(true)]
	internal Mothership.PlatoonPresenter platoonPresenter { private get; set; }

	[Inject(true)]
	internal GUIInputController guiInputController { private get; set; }

	[Inject(true)]
	internal PlatoonInviteManager platoonInviteManager { private get; set; }

	[Inject(true)]
	internal ChatController chatController { private get; set; }

	[Inject(true)]
	internal GenericInfoDisplay infoDisplay { private get; set; }

	public void SetInvites(string[] invites)
	{
		// Only the first invite is used; null or empty input hides the invite popup.
		if (invites != null && invites.Length > 0)
		{
			SetInvite(invites[0]);
		}
		else
		{
			platoonInviteManager.Hide();
		}
	}

	private void Start()
	{
		UIEventListener component = _platoonOwnerSearchEdit.GetComponent<UIEventListener>();
		component.onSelect = new UIEventListener.BoolDelegate(OnSelectSearchEdit);
		_platoonTitle.text = "PLATOON EDITOR";
	}

	public void OnDependenciesInjected()
	{
		platoonPresenter.RegisterLayout(this);
		platoonPresenter.RefreshPendingInvites(OnPendingInvitesLoaded);
		// Starts hidden; pending invites are fetched again in OnEnable.
		base.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		if (_platoonOwnerSearchEdit != null)
		{
			UIEventListener component = _platoonOwnerSearchEdit.GetComponent<UIEventListener>();
			if (component != null)
			{
				component.onSelect = (UIEventListener.BoolDelegate)Delegate.Remove(component.onSelect, new UIEventListener.BoolDelegate(OnSelectSearchEdit));
			}
		}
		if (platoonPresenter != null)
		{
			platoonPresenter.DeregisterLayout();
		}
	}

	private void OnEnable()
	{
		// OnEnable can run before injection, so the presenter may still be null here.
		if (platoonPresenter != null)
		{
			platoonPresenter.GetPendingInvites(OnPendingInvitesLoaded);
			platoonPresenter.OnLayoutShown();
		}
	}

	private void OnPendingInvitesLoaded(string[] invites)
	{
		// Unlike SetInvites, this expects a non-null array.
		if (invites.Length > 0)
		{
			SetInvite(invites[0]);
		}
	}

	public void Listen<T>(T message)
	{
		if (!(message is ButtonType))
		{
			return;
		}
		switch ((ButtonType)(object)message)
		{
		case ButtonType.InviteToPlatoon:
			OnInviteUserClicked();
			break;
		case ButtonType.LeavePlatoon:
			OnLeavePlatoonClicked();
			break;
		}
	}

	internal void UpdatePlatoon(string myName, Platoon platoon)
	{
		// Anyone not in a platoon counts as leader, so a solo player gets the invite controls;
		// inside a platoon only the named leader does.
		UIState uiState = ((!platoon.isInPlatoon || platoon.leader == myName) ? UIState.Leader : UIState.Member);
		// Must run before SetMemberStatuses, since BuildCommandsForMember reads _uiState.
		SetPlatoonState(uiState);
		SetMemberStatuses(myName, platoon);
	}

	private void SetPlatoonState(UIState uiState)
	{
		_uiState = uiState;
		_platoonOwnerPanel.gameObject.SetActive(uiState == UIState.Leader);
		_platoonMemberPanel.gameObject.SetActive(uiState == UIState.Member);
		_platoonOwnerSearchNotFoundPanel.gameObject.SetActive(false);
	}

	private void SetMemberStatuses(string myName, Platoon platoon)
	{
		// Rows are rebuilt in order: leader first, then this player if not the leader, then the
		// rest, skipping both names so nobody is listed twice. Outside a platoon the list holds
		// only this player, marked Ready.
		_platoonPlayerList.ClearList();
		if (platoon.isInPlatoon)
		{
			PlatoonMember memberData = platoon.GetMemberData(platoon.leader);
			PlatoonMember memberData2 = platoon.GetMemberData(myName);
			_platoonPlayerList.AddPlayer(memberData.name, memberData.status, true, BuildCommandsForMember(memberData.name, myName), OnPlatoonPlayerPopupItemClicked);
			if (myName != memberData.name)
			{
				_platoonPlayerList.AddPlayer(memberData2.name, memberData2.status, false, BuildCommandsForMember(myName, myName), OnPlatoonPlayerPopupItemClicked);
			}
			foreach (PlatoonMember member in platoon.members)
			{
				if (!(member.name == memberData.name) && !(member.name == memberData2.name))
				{
					_platoonPlayerList.AddPlayer(member.name, member.status, false, BuildCommandsForMember(member.name, myName), OnPlatoonPlayerPopupItemClicked);
				}
			}
		}
		else
		{
			_platoonPlayerList.AddPlayer(myName, PlatoonMember.Status.Ready, true, BuildCommandsForMember(myName, myName), OnPlatoonPlayerPopupItemClicked);
		}
	}

	internal void SetInvite(string inviter)
	{
		// Invites that reach an inactive layout are not queued; OnEnable fetches pending invites
		// again.
		if (base.gameObject.activeInHierarchy)
		{
			platoonInviteManager.Set(inviter);
		}
	}

	internal void ShowSmallError(string text)
	{
		_platoonOwnerSearchNotFoundPanel.Flash(text);
	}

	internal void ShowPlatoonPanel()
	{
		// Sends ShowAPanel along the signal chain from this transform and switches the platoon
		// toggle on.
		new SignalChain(base.transform).Send(ButtonType.ShowAPanel);
		platoonButton.value = true;
	}

	private void OnInviteUserClicked()
	{
		string value = _platoonOwnerSearchEdit.value;
		// An empty search box sends nothing.
		if (value.Length > 0)
		{
			platoonPresenter.SendPlatoonInvite(value);
		}
	}

	private void OnLeavePlatoonClicked()
	{
		platoonPresenter.LeavePlatoon();
	}

	private void OnPlatoonPlayerPopupItemClicked(string name, string action)
	{
		// Action keys match those produced by BuildCommandsForMember; any other action is ignored.
		switch (action)
		{
		case "MSG":
			TaskRunner.Instance.Run(FocusMessageAfterDelay(name));
			break;
		case "KICK":
			platoonPresenter.KickFromPlatoon(name);
			break;
		}
	}

	private IEnumerator FocusMessageAfterDelay(string name)
	{
		// Waits one frame before opening the chat screen and focusing the message target.
		yield return null;
		guiInputController.ChangeScreenState(GuiScreens.Chat, GuiInputType.Show);
		chatController.FocusToSendMessageTo(name);
	}

	private void OnSelectSearchEdit(GameObject gameObj, bool selected)
	{
		// Keyboard shortcuts are blocked while the search box has focus and set back to GUI-only
		// mode when it loses focus.
		if (selected)
		{
			guiInputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed);
		}
		else
		{
			guiInputController.SetShortCutMode(ShortCutMode.OnlyGUINoSwitching);
		}
	}

	private Dictionary<string, string> BuildCommandsForMember(string member, string me)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// This player gets no commands; a leader sees kick and message for everyone else, a member
		// sees only message.
		if (member != me)
		{
			if (_uiState == UIState.Leader)
			{
				dictionary.Add("KICK", "REMOVE FROM PLATOON");
			}
			dictionary.Add("MSG", "SEND PRIVATE MESSAGE");
		}
		return dictionary;
	}
}
