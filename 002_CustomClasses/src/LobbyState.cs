/// <summary>
/// Five lobby states numbered zero to four, from Registering through Deregistered.
/// </summary>
internal enum LobbyState
{
    Registering,
    Registered,
    EnteringGame,
    Deregistering,
    Deregistered
}
