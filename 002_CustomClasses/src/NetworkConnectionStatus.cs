/// <summary>
/// Whether the battle's loading screen may go: once the game server connection has started the
/// network clock. Reset when the garage loads.
/// </summary>
internal static class NetworkConnectionStatus
{
	public static bool ShouldHideLoadingScreen
	{
		get { return Simulation.NetworkTime.IsRunning; }
	}

	public static void Reset()
	{
		Simulation.NetworkTime.IsRunning = false;
	}
}
