internal enum ReasonCode
{
    TIME_OUT,
    DATA_CORRUPTED,
    MESSAGE_NOT_CORRECTLY_SETUP,
    SERVER_DID_NOT_REPLY_CORRECTLY,
    IMPOSSIBLE_TO_JOIN_ROOM,
    SERVER_WAS_UNABLE_TO_REPLY,
    CLIENT_HAS_BEEN_DISCONNECTED,
    SUCCESS_FUNCTION_FAILED,
    MESSAGE_SETUP_ERROR,
    /// <summary>
    /// Sentinel that marks the number of codes; keep it last when adding new ones.
    /// </summary>
    LENGTH_IS_THE_LAST_ONE
}
