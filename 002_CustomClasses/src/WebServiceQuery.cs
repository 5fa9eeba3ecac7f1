/*
 * Waits on a PlayerIO connection for the reply meant for one query, identified by a fresh GUID,
 * and hands it on to the WebServiceConnection. The constructor subscribes to the connection's
 * message and disconnect events. Each message is checked on the main thread through
 * MainThreadCaller, and either a matching message or a disconnect removes both subscriptions.
 */
using System;
using PlayerIOClient;
using Utility;

internal class WebServiceQuery
{
    public string guid { get { return _guid; } }

    private string _guid;
    // ReSharper disable once InconsistentNaming
    private WebServiceConnection _serviceConnection;
    private Connection _connection;
    private Action<Exception> _onTimeout;

    public WebServiceQuery(WebServiceConnection serviceConnection, Connection connection, Action<Exception> onTimeout)
    {
        _guid = System.Guid.NewGuid().ToString();

        _serviceConnection = serviceConnection;
        _connection = connection;

        _connection.AddOnDisconnect(ConnectionLost);
        _connection.AddOnMessage(Broadcast);

        _onTimeout = onTimeout;
    }

    public void Broadcast(object player, Message mex)
    {
        var message = mex;
        var broadcastPlayer = player;

        MainThreadCaller.Instance.PushAction(() =>
        {
            try
            {
                // A match is a groupdisallowedjoin message or one whose last element equals this
                // guid; the || means groupdisallowedjoin skips the read of the last element. Other
                // messages are ignored, and the subscriptions stay in place.
                if (message.Type == "groupdisallowedjoin" || _guid == message.GetString(message.Count - 1)) //if it's for this guid
                {
                    //clean up the web service
                    _connection.OnMessage -= Broadcast;
                    _connection.OnDisconnect -= ConnectionLost;

                    //forward the message for pickup
                    _serviceConnection.Broadcast(broadcastPlayer, message);
                }
            }
            catch (Exception e)
            {
                Exception ex = new Exception(mex.Type + " " + e.Message, e);
                Utility.Console.LogError(mex.Type + " " + e.Message);
                throw ex;
            }
        });
    }

    private void ConnectionLost(object sender, string reason)
    {
        _connection.OnDisconnect -= ConnectionLost;
        _connection.OnMessage -= Broadcast;

        // A disconnect reports its reason once as a TimeoutException, then drops the callback.
        _onTimeout(new TimeoutException(reason));
        _onTimeout = null;
    }
}
