/*
 * Relays player-joined notifications. Handlers added with Register receive every
 * PlayerJoinedDependency passed to OnPlayerJoined. The event starts with an empty handler, so
 * raising it never needs a null check, even after every registered handler is removed.
 */
using System;

public class PlayerJoinedObserver
{
    public struct PlayerJoinedDependency
    {
        public string playerName;
        public int teamId;
        public int playerId;
    }

    public void OnPlayerJoined(PlayerJoinedDependency dependency)
    {
        _playerJoined(dependency);
    }

    private event Action<PlayerJoinedDependency> _playerJoined = (PlayerJoinedDependency a) => { };

    public void Register(Action<PlayerJoinedDependency> onJoined)
    {
        _playerJoined += onJoined;
    }

    public void Unregister(Action<PlayerJoinedDependency> onJoined)
    {
        _playerJoined -= onJoined;
    }
}
