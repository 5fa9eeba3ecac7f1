using System;

/// <summary>
/// All the various service names should be here, so no more magic strings
/// </summary>
sealed class ClientMessages
{
    /// <summary>
    /// Values must match the service's message names exactly.
    /// </summary>
    public const String GetLobbyValues = "GetLobbyValues";
    public const String RegisterInGame = "RegisterInGame";
    public const String DeregisterFromGame = "DeregisterFromGame";
}
