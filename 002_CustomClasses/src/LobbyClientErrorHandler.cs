/// <summary>
/// Stores the latest lobby error type; each SetError call replaces the previous value.
/// </summary>
internal sealed class LobbyClientErrorHandler
{
	public enum ErrorType
	{
		None,
		FailedToConnect,
		NoServersFound,
		FailedToCommunicate
	}

	public ErrorType currentError { get; private set; }

	public void SetError(ErrorType error)
	{
		currentError = error;
	}
}
