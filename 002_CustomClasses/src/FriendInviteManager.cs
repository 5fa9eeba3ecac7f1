using System;
using Framework.Tick;

/// <summary>
/// Holds back the friend-invite notice until the garage has finished loading, then tells the
/// friends panel whether invites are waiting.
/// </summary>
internal sealed class FriendInviteManager : ITickable
{
	int _inviteCount;
	Action<bool> _callback;
	bool _queued;
	bool _mothershipFlowCompleted;

	public void MothershipFlowCompleted()
	{
		_mothershipFlowCompleted = true;
	}

	/// <summary>
	/// The latest count replaces one still waiting.
	/// </summary>
	public void Set(int inviteCount, Action<bool> callback)
	{
		_inviteCount = inviteCount;
		_callback = callback;
		_queued = true;
	}

	public void Tick(float deltaSec)
	{
		if (!_mothershipFlowCompleted || !_queued)
			return;

		_queued = false;
		if (_callback != null)
			_callback(_inviteCount > 0);
	}
}
