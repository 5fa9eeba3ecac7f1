/*
 * Plain value struct of server-supplied settings for the lobby, countdown, idle time, bases,
 * fusion shields, protonium and respawn timing. It has no read or write code of its own, so
 * whatever fills it sets each field directly.
 */
using CustomClasses.ReadWrite;
using NetworkEvents;

internal struct GameServerSettingsDependency
{
    public float lobbyMaintenceReconnectionDelaySeconds;
    public float idleLobbyQuitSeconds;
    public int countdownSeconds;
    public float idleDisconnectSeconds;

    public int numBaseSegments;
    public float baseCaptureTimeSeconds;
    public float baseUncaptureTimeSeconds;
    public float baseBroadcastIntervalSeconds;
    /// <summary>
    /// The four array fields are null in a default instance, so they must be assigned before
    /// anything indexes them.
    /// </summary>
    public int[] fusionShieldsActiveTimeSeconds;
    public int[] protoniumHealth;
    public uint[] criticalBaseCubes;
    public uint[] criticalTowerCubes;
    public float neutralProtoniumHealthScalar;
    public float lowHealthTeamBaseFraction;
    public uint minTierForFusionShield;
    public float fusionShieldCountdownTimeSeconds;

    public int minRespawnTimeSecondsTier1;
    public int maxRespawnTimeSecondsTier1;
    public int increaseRespawnTimeFromMinuteTier1;
    public int increaseRespawnTimeToMinuteTier1;
    public int applyMultiplierFromMinute;
    public int applyMultiplierToMinute;
    public float respawnTimePercent;
}
