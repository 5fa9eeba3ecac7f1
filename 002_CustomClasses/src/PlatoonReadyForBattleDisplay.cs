/*
 * Combines platoon updates with the local player's matchmaking flag into one queue state, and
 * raises UpdatePlatoonQueueState only when that state changes. PlatoonUpdate reduces a platoon to
 * a count of queued members and a size. The lobby client's PlayerInMatchMaking callback sets the
 * local flag. Both paths end in UpdatePlatoonInQueue. The subscription to the lobby client is
 * added in OnFrameworkInitialized and removed in OnFrameworkDestroyed.
 */
using System;
using System.Linq;
using Svelto.Context;
using Svelto.IoC;

internal class PlatoonReadyForBattleDisplay : IWaitForFrameworkInitialization, IWaitForFrameworkDestruction
{
	/// <summary>
	/// Starts as an empty delegate, so invoking it with no subscribers does not throw.
	/// </summary>
	public Action<PlatoonQueueState> UpdatePlatoonQueueState = delegate(PlatoonQueueState state)
	{
	};

	private bool _notInPlatoon = true;

	private bool _thisPlayerInQueue;

	private bool _partPlatoonInQueue;

	private bool _entirePlatoonInQueue;

	/// <summary>
	/// Starts at the enum's default value, so a first computed state equal to that default raises
	/// no event.
	/// </summary>
	private PlatoonQueueState _platoonQueueState;

	[Inject(true)]
	public LobbyClientEditModeUnity lobbyClient { private get; set; }

	public void OnFrameworkInitialized()
	{
		LobbyClientEditModeUnity obj = lobbyClient;
		obj.PlayerInMatchMaking = (Action<bool>)Delegate.Combine(obj.PlayerInMatchMaking, new Action<bool>(ReceivedPlayerInMatchMaking));
	}

	public void OnFrameworkDestroyed()
	{
		LobbyClientEditModeUnity obj = lobbyClient;
		obj.PlayerInMatchMaking = (Action<bool>)Delegate.Remove(obj.PlayerInMatchMaking, new Action<bool>(ReceivedPlayerInMatchMaking));
	}

	public void PlatoonUpdate(Platoon platoon)
	{
		if (!platoon.isInPlatoon)
		{
			// A player outside a platoon is reported as a platoon of one with nobody queued, which
			// sets _notInPlatoon.
			PlatoonMemberInQueue(0, 1);
		}
		else
		{
			int num = platoon.members.Where((PlatoonMember m) => m.status == PlatoonMember.Status.InQueue).Count();
			int size = platoon.size;
			PlatoonMemberInQueue(num, size);
		}
	}

	private void PlatoonMemberInQueue(int inQueue, int platoonSize)
	{
		// A real platoon of size 1 is also treated as not being in a platoon.
		_notInPlatoon = platoonSize == 1;
		_partPlatoonInQueue = inQueue > 0;
		_entirePlatoonInQueue = inQueue == platoonSize;
		UpdatePlatoonInQueue();
	}

	private void ReceivedPlayerInMatchMaking(bool registerred)
	{
		_thisPlayerInQueue = registerred;
		UpdatePlatoonInQueue();
	}

	private void UpdatePlatoonInQueue()
	{
		PlatoonQueueState platoonQueueState = PlatoonQueueState.NotInQueue;
		if (_notInPlatoon)
		{
			platoonQueueState = PlatoonQueueState.NotInQueue;
		}
		else if (_thisPlayerInQueue)
		{
			// For example, with size 3 and the local player queued, 2 queued members give
			// WaitingForRemotePlayer and 3 give EntirePlatoonInQueue.
			platoonQueueState = ((!_entirePlatoonInQueue) ? PlatoonQueueState.WaitingForRemotePlayer : PlatoonQueueState.EntirePlatoonInQueue);
		}
		else if (_partPlatoonInQueue)
		{
			platoonQueueState = PlatoonQueueState.WaitingForLocalPlayer;
		}
		// Subscribers hear only real transitions, so repeated identical updates stay silent.
		if (_platoonQueueState != platoonQueueState)
		{
			UpdatePlatoonQueueState(platoonQueueState);
			_platoonQueueState = platoonQueueState;
		}
	}
}
