/*
 * A lobby event listener whose payload is an array of PlayerDataDependency, adding nothing to its
 * base.
 */
namespace LobbyServiceLayer.EventListeners
{
    class ExpectedPlayersEventListener : LobbyEventListener<PlayerDataDependency[]>
    {
    }
}
