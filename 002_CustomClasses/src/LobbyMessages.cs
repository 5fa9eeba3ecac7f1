/// <summary>
/// Constants for sending and reading lobby network messages.
/// </summary>
internal sealed class LobbyMessages
{
    /// <summary>
    /// Each value equals its constant's name, so the wire text matches the identifier; renaming a
    /// constant leaves the sent text unchanged unless the string is edited as well.
    /// </summary>
    public const string RoomCreationTime = "RoomCreationTime";
    public const string Registered = "Registered";
    public const string Deregistered = "Deregistered";
    #region Player_Lobby_Data
    public const string PersonalLobbyData = "PersonalLobbyData";
    #endregion
    public const string UpdateRankedBattle = "UpdateRankedBattle";
    public const string UpdateBossBattle = "UpdateBossBattle";
    public const string GameServerData = "GameServerData";
    public const string Error = "Error";
    public const string UpdatePlatoonState = "UpdatePlatoonState";
}
