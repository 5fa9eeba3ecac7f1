/// <summary>
/// Connects to a server by IP string and port, and disconnects.
/// </summary>
public interface INetworkConnectionClient
{
    void Connect(string localServerIp, int hostPort);
    void Disconnect();
}
