namespace LobbyServiceLayer
{
    /// <summary>
    /// Lobby team ids: the two playing teams are 0 and 1, spectators come after them.
    /// </summary>
    enum Team
    {
        Spectator = 2
    }
}
