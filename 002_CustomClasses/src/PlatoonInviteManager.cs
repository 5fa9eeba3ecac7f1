/*
 * Queues at most one platoon invitation and shows it through a registered popup once the
 * mothership flow has completed. State moves from None to Queued on Set, then from Queued to
 * Visible on the first Tick after completion. It returns to None on accept, decline, decline-all,
 * hide or popup registration.
 */
using Framework.Tick;
using Mothership;
using UnityEngine;

internal sealed class PlatoonInviteManager : ITickable
{
	private enum State
	{
		None,
		Queued,
		Visible
	}

	private string _inviter;

	private State _state;

	private bool _mothershipFlowCompleted;

	private PlatoonInvitePopup _platoonInvitePopup;

	[Svelto.IoC.Inject(true)]
	internal PlatoonPresenter platoonPresenter { private get; set; }

	public void MothershipFlowCompleted()
	{
		_mothershipFlowCompleted = true;
	}

	public void Set(string inviter)
	{
		// Invites that arrive while one is queued or visible are ignored.
		if (_state == State.None)
		{
			_inviter = inviter;
			_state = State.Queued;
		}
	}

	public void Tick(float delta)
	{
		if (_mothershipFlowCompleted && _state == State.Queued)
		{
			DisplayInvitiation();
			_state = State.Visible;
		}
	}

	public void RegisterInvitePopup(PlatoonInvitePopup popup)
	{
		// Registering a popup discards any queued invite.
		_state = State.None;
		_platoonInvitePopup = popup;
	}

	public void AcceptInvitation()
	{
		_state = State.None;
		platoonPresenter.AcceptPlatoonInvite(_inviter);
	}

	public void DeclineInvitation()
	{
		_state = State.None;
		platoonPresenter.DeclinePlatoonInvite(_inviter);
	}

	public void DeclineAllInvitations()
	{
		_state = State.None;
		platoonPresenter.DeclineAllInvitations();
	}

	public void Hide()
	{
		_state = State.None;
		if (_platoonInvitePopup != null && _platoonInvitePopup.enabled)
		{
			_platoonInvitePopup.Hide();
		}
	}

	private void DisplayInvitiation()
	{
		if (_platoonInvitePopup != null)
		{
			_platoonInvitePopup.Show(_inviter);
		}
	}
}
