/*
 * Accepts a byte array at construction and stores none of it.
 */
using PlayerIOClient;
using LobbyServiceLayer;

internal sealed class LobbyDependency
{
    public LobbyDependency(byte[] data)
    {

    }
}
