/// <summary>
/// Wrapper for the lobby connection.  Used to handle null or unconnected lobby connections.
/// </summary>
internal sealed class LobbyConnection
{
    private PlayerIOClient.Connection _connection;

    public PlayerIOClient.Client client { get; private set; }

    /// <summary>
    /// Reports false both with no connection and with a dropped one.
    /// </summary>
    public bool IsConnected
    {
        get { return _connection != null && _connection.Connected; }
    }

    public LobbyConnection(PlayerIOClient.Connection connection, PlayerIOClient.Client client)
    {
        _connection = connection;
        this.client = client;
    }

    /// <summary>
    /// Wrapper for Connection.AddOnMessage.
    /// </summary>
    /// <param name="handler"></param>
    public void AddOnMessage(PlayerIOClient.MessageReceivedEventHandler handler)
    {
        // Unlike IsConnected and Disconnect, the methods that register, remove and send don't
        // check for a null connection and throw without one.
        _connection.AddOnMessage(handler);
    }

    /// <summary>
    /// Wrapper for Connection.AddOnDisconnect.
    /// </summary>
    /// <param name="handler"></param>
    public void AddOnDisconnect(PlayerIOClient.DisconnectEventHandler handler)
    {
        _connection.AddOnDisconnect(handler);
    }

    /// <summary>
    /// Removes a handler from Connection.OnMessage.
    /// </summary>
    /// <param name="handler"></param>
    public void RemoveOnMessage(PlayerIOClient.MessageReceivedEventHandler handler)
    {
        _connection.OnMessage -= handler;
    }

    /// <summary>
    /// Removes a handler from Connection.OnDisconnect.
    /// </summary>
    /// <param name="handler"></param>
    public void RemoveOnDisconnect(PlayerIOClient.DisconnectEventHandler handler)
    {
        _connection.OnDisconnect -= handler;
    }

    /// <summary>
    /// Wrapper for Connection.Send.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="pams"></param>
    public void Send(string message, params object[] pams)
    {
        _connection.Send(message, pams);
    }

    /// <summary>
    /// Wrapper for Connection.Send.
    /// </summary>
    /// <param name="message"></param>
    public void Send(PlayerIOClient.Message message)
    {
        _connection.Send(message);
    }

    /// <summary>
    /// Disconnect from the lobby.  Takes into account whether the connection is established or not.
    /// </summary>
    public void Disconnect()
    {
        // Does nothing without a live connection, so it can be called repeatedly or before
        // connecting.
        if (_connection != null && _connection.Connected)
        {
            _connection.Disconnect();
        }
    }
}
