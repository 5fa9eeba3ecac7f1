/// <summary>
/// Holds a server time value as a float that callers can read and write.
/// </summary>
public interface IServerTimeClient
{
    float time { get; set; }
}
