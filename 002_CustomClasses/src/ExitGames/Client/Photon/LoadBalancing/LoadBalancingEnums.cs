/*
 * Enumerations for the Photon load-balancing client: authentication kind, disconnect reasons, how
 * a room is joined, lobby kind and matchmaking mode.
 */
namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum CustomAuthenticationType : byte
    {
        Custom = 0,
        Steam = 1,
        Facebook = 2,
        /// <summary>
        /// None is 255, the byte maximum, set well apart from the small values of the real
        /// authentication kinds.
        /// </summary>
        None = 255,
    }

    public enum DisconnectCause
    {
        None = 0,
        DisconnectByServerUserLimit = 1,
        ExceptionOnConnect = 2,
        DisconnectByServer = 3,
        TimeoutDisconnect = 4,
        Exception = 5,
        InvalidAuthentication = 6,
        MaxCcuReached = 7,
        InvalidRegion = 8,
        OperationNotAllowedInCurrentState = 9,
        CustomAuthenticationFailed = 10,
    }

    public enum JoinMode : byte
    {
        Default = 0,
        CreateIfNotExists = 1,
        Rejoin = 2,
    }

    public enum JoinType
    {
        CreateRoom = 0,
        JoinRoom = 1,
        JoinRandomRoom = 2,
        JoinOrCreateRoom = 3,
    }

    public enum LobbyType : byte
    {
        Default = 0,
        /// <summary>
        /// Value 1 is unused here, so LobbyType values are not contiguous.
        /// </summary>
        SqlLobby = 2,
        AsyncRandomLobby = 3,
    }

    public enum MatchmakingMode : byte
    {
        FillRoom = 0,
        SerialMatching = 1,
        RandomMatching = 2,
    }
}
