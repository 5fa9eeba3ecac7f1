/// <summary>
/// The player's connection to the web services.
/// </summary>
internal sealed class WebServicesClient : PhotonClient
{
	public WebServicesClient(string playerName)
		: base(playerName)
	{
	}

	protected override string serviceName
	{
		get { return "WebServices"; }
	}
}
