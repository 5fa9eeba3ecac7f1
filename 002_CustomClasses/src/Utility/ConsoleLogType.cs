namespace Utility
{
	/// <summary>
	/// The kind of line Console hands to its LogCallback.
	/// </summary>
	public enum ConsoleLogType
	{
		Log,
		Warning,
		System,
		Error,
		Exception,
		Stack
	}
}
