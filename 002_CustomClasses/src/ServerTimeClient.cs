/// <summary>
/// Plain settable server-time value that ServerTimeClientTicker overwrites on every tick.
/// </summary>
internal sealed class ServerTimeClient : IServerTimeClient
{
	public float time { get;set; }
}
