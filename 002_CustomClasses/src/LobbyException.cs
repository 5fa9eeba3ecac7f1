/// <summary>
/// A failure while handling a lobby message, carrying the original error as its inner exception.
/// </summary>
internal class LobbyException : System.Exception
{
    public LobbyException(string message, System.Exception inner)
        : base(message, inner)
    {
    }
}
