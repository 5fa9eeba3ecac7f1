/*
 * Popup that shows one platoon invitation; it registers with the invite manager on Start and
 * starts hidden.
 */
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;

public sealed class PlatoonInvitePopup : MonoBehaviour, IChainListener
{
	public UILabel userNameLabel;

	public UIToggle friendsOnlyToggle;

	[Inject(true)]
	internal PlatoonInviteManager platoonInviteManager { private get; set; }

	[Inject(true)]
	internal SocialSettings socialSettings { private get; set; }

	private void Start()
	{
		platoonInviteManager.RegisterInvitePopup(this);
		Hide();
	}

	public void Show(string inviter)
	{
		userNameLabel.text = inviter;
		// The toggle is reloaded from settings each time the popup is shown.
		friendsOnlyToggle.value = socialSettings.IsFriendsOnlyPlatoonInvites();
		base.gameObject.SetActive(true);
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Every message hides the popup. Button messages first pass accept, decline or decline-all to
	/// the manager, then save the friends-only toggle, even for other button types.
	/// </summary>
	public void Listen<T>(T message)
	{
		if (message is ButtonType)
		{
			switch ((ButtonType)(object)message)
			{
			case ButtonType.AcceptPlatoonInvite:
				platoonInviteManager.AcceptInvitation();
				break;
			case ButtonType.DeclinePlatoonInvite:
				platoonInviteManager.DeclineInvitation();
				break;
			case ButtonType.DeclineAllPlatoonInvites:
				platoonInviteManager.DeclineAllInvitations();
				break;
			}
			socialSettings.ChangeFriendsOnlyPlatoonInvitesSetting(friendsOnlyToggle.value);
		}
		Hide();
	}
}
