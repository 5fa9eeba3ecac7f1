/*
 * Tracks which player ids are registered as megabot players in a hash set. Registering an id twice
 * keeps one entry, and removing an unknown id does nothing.
 */
using System;
using System.Collections.Generic;


using MountOptions = System.Collections.Generic.HashSet<int>;
sealed class MachineMegabotInfoContainer
{
    MountOptions _megabotPlayers = new MountOptions();

    public bool IsMegabot(int playerId)
    {
        return _megabotPlayers.Contains(playerId);
    }

    public void RegisterMegabotPlayer(int player)
    {
        _megabotPlayers.Add(player);
    }

    public void UnregisterPlayerTeam(int player)
    {
        _megabotPlayers.Remove(player);
        return;
    }
}
