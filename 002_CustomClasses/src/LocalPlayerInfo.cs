/// <summary>
/// Static holder for the local player's name, null until SubmitName is called.
/// </summary>
public static class LocalPlayerInfo
{
	public static string PlayerName => _name;

	static string _name;

	internal static void SubmitName(string playerName)
	{
		_name = playerName;
	}
}
