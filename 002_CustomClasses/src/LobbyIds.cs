/// <summary>
/// Ids shared with the lobby: a platoon id of PlayerId.Unspecified means no platoon.
/// </summary>
internal static class LobbyIds
{
	internal enum PlayerId
	{
		Unspecified = LobbyClientUnity.NO_PLATOON_ID,
	}
}
