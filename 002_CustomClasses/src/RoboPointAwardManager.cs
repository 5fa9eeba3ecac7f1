using Framework.Tick;

/// <summary>
/// Registered as a battle tickable; the scripts award robot points through
/// PointsAwardedClientCommand, so nothing is left for it to do per tick.
/// </summary>
internal sealed class RoboPointAwardManager : ITickable
{
	public void Tick(float deltaSec)
	{
	}
}
