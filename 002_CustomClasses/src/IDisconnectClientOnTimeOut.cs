/// <summary>
/// Receives update notifications and can be disabled; both calls take no arguments.
/// </summary>
public interface IDisconnectClientOnTimeOut
{
    void NotifyUpdateRecieved();
    void Disable();
}
