/// <summary>
/// Client callbacks for a failed connection or a lost connection, each with an error string, and
/// for a plain disconnect.
/// </summary>
public interface IConnectionStatusHandlerClient
{
    void OnConnectionFailed(string error);
    void OnConnectionLost(string error);
    void OnDisconnected();
}
