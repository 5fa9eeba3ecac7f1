using Framework.Tick;
using Simulation;

/// <summary>
/// Follows whether the bonus points earned in this battle were stored by the server before the
/// battle ends, or whether the connection was lost first.
/// </summary>
internal sealed class BonusManager : ILateTickable
{
	public bool bonusesSaved { get; private set; }
	public bool connectionLost { get; private set; }

	public void BonusesSaved()
	{
		bonusesSaved = true;
	}

	public void ConnectionError()
	{
		connectionLost = true;
	}

	/// <summary>
	/// Nothing to do per frame: the state only changes on the server's messages.
	/// </summary>
	public void LateTick(float deltaSec)
	{
	}
}
