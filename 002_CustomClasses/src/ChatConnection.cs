/// <summary>
/// Wraps a PlayerIOClient connection and forwards handler registration, handler removal and sending
/// straight to it.
/// </summary>
internal class ChatConnection {
    private PlayerIOClient.Connection _connection;

    /// <summary>
    /// Reports false when the wrapper was built with a null connection, instead of throwing.
    /// </summary>
    public bool isConnected => _connection != null && _connection.Connected;

    public ChatConnection(PlayerIOClient.Connection connection) {
        _connection = connection;
    }

    public void AddOnMessage(PlayerIOClient.MessageReceivedEventHandler handler) {
        _connection.AddOnMessage(handler);
    }

    public void AddOnDisconnect(PlayerIOClient.DisconnectEventHandler handler) {
        _connection.AddOnDisconnect(handler);
    }

    public void RemoveHandlers(PlayerIOClient.MessageReceivedEventHandler messageHandler, PlayerIOClient.DisconnectEventHandler disconnectHandler) {
        // Unsubscribing only works with the same delegates passed to AddOnMessage and
        // AddOnDisconnect; removing a delegate that was never added does nothing.
        _connection.OnMessage -= messageHandler;
        _connection.OnDisconnect -= disconnectHandler;
    }

    public void Send(PlayerIOClient.Message message) {
        _connection.Send(message);
    }
}
