/// <summary>
/// Exception carrying a fixed not-connected-to-host message and no extra data.
/// </summary>
internal class RoomNotConnectedException : System.Exception
{
    public RoomNotConnectedException()
        : base("Not Connected To The Host")
    {
    }
}
