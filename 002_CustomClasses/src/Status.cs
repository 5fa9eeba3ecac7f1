/// <summary>
/// The state a lobby test reply reports; EnterGame means the reply carries a game server address.
/// </summary>
internal enum Status
{
	Waiting = 0,
	EnterGame = 1,
}
