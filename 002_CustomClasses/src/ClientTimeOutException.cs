/// <summary>
/// Exception carrying a fixed PlayerIO timeout message.
/// </summary>
class ClientTimeOutException : System.Exception
{
    public ClientTimeOutException() : base("PlayerIO timed Out") { }
}
