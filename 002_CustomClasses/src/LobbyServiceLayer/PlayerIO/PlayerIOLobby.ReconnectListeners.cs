using System;
using System.Collections.Generic;

namespace LobbyServiceLayer.PlayerIO
{
    partial class PlayerIOLobby
    {
        readonly List<Action<LobbyConnection>> _reconnectListeners = new List<Action<LobbyConnection>>();

        /// <summary>
        /// The listener is kept until removed and is handed the lobby connection there is now, if
        /// any.
        /// </summary>
        public void AddReconnectListener(Action<LobbyConnection> listener)
        {
            _reconnectListeners.Add(listener);

            if (_currentConnection != null)
                listener(new LobbyConnection(_currentConnection, client));
        }

        public void RemoveReconnectListener(Action<LobbyConnection> listener)
        {
            _reconnectListeners.Remove(listener);
        }
    }
}
