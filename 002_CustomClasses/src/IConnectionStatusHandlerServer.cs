/// <summary>
/// Server callbacks that receive the int id of a player who connects or disconnects.
/// </summary>
public interface IConnectionStatusHandlerServer
{
    void OnPlayerConnected(int player);
    void OnPlayerDisconnected(int player);
}
