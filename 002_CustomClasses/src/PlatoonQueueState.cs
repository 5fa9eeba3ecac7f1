/// <summary>
/// Platoon queue states with explicit values zero to three, from not queued to the entire platoon
/// queued.
/// </summary>
internal enum PlatoonQueueState
{
	NotInQueue = 0,
	WaitingForLocalPlayer = 1,
	WaitingForRemotePlayer = 2,
	EntirePlatoonInQueue = 3
}
