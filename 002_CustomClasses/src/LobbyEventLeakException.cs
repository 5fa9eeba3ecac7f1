using System;

/// <summary>
/// A lobby message reached a lobby client whose scene has already been torn down.
/// </summary>
public class LobbyEventLeakException : Exception
{
    internal LobbyEventLeakException(string message) : base(message)
    {
    }
}
