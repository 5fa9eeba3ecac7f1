using PlayerIOClient;
using Svelto.IoC;
using LobbyServiceLayer;
using Svelto.ServiceLayer;

internal sealed class LobbyDependency
{
    /// <summary>
    /// Holds no state, and the data passed in is not stored.
    /// </summary>
    public LobbyDependency(byte[] data)
    {

    }
}
