/// <summary>
/// Starts a server with a connection limit, port and NAT flag, and stops it.
/// </summary>
public interface INetworkConnectionServer
{
    void StartServer(int maxConnections, int hostPort, bool useNat);
    void StopServer();
}
