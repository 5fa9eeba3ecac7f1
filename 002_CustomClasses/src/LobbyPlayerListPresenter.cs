/// <summary>
/// Bound for the lobby player list; it has no state of its own.
/// </summary>
internal sealed class LobbyPlayerListPresenter
{
}
