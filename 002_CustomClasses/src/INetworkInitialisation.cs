/// <summary>
/// Exposes a single parameterless Start call.
/// </summary>
public interface INetworkInitialisation
{
    void Start();
}
