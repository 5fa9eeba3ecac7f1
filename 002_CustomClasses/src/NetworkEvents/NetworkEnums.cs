namespace NetworkEvents
{
    /// <summary>
    /// Values are implicit and run from 0 in declaration order, so a member's position is its wire
    /// code. Client, server and lobby must share this exact list. Inserting, removing or reordering
    /// any member renumbers every later one, so new codes go at the end. The ushort base caps the
    /// enum at 65535 codes and keeps each code two bytes.
    /// </summary>
    public enum NetworkEvent : ushort
    {
        //Server to master
        OnFailedToConnectToMasterServer,

        //Client to lobby
        OnConnectingToLobbyServer,
        OnConnectedToLobbyServer,
        OnDisconnectingFromLobbyServer,
        OnDisconnectedFromLobbyServer,

        //Client to server
        OnConnectingToServer,
        OnConnectedToServer,
        OnFailedToConnectToServer,
        OnConnectionLost,
        OnDisconnectingFromServer,
        OnDisconnectedFromServer,

        //Client to room
        OnConnectingToRoom,
        OnDisconnectingFromRoom,
        OnConnectedToRoom,
        OnDisconnectedFromRoom,

        OnServerStarted,
        OnServerStopped,
        OnPlayerConnectedToServer,
        OnPlayerDisconnectedFromServer,

        //Machine Related
        RequestSpawnPoint,
        RequestRespawnPoint,
        FreeSpawnPoint,
        RequestTeamBaseModel,
        RequestFusionTowerModel,
        TeamBase,
        FusionTower,
        FreeRespawnPoint,

        RegisterNewMachine,
        RegisterExistingMachine,
        MachineDestroyed,
        InstantiatePlayerInput,

        OnPlayerInputChanged,
        OnServerReceivedInputChange,
        ClientUnregistered,
        OnClientExitWorld,

        FireWeaponAtPlayer,
        FireWeaponAtBase,
        FireWeaponAtTower,
        FireWeaponEffect,
        RailGunState,
        DestroyCube,
        DestroyBaseCube,
        DestroyTowerCube,
        FireMiss,

        CurrentGameTime,
        EndGame,
        GameWon,
        GameLost,
        GameDraw,
        GameWonBaseDestroyed,
        GameLostBaseDestroyed,
        RequestFirstRadarDetection,
        ConfirmFirstRadarDetection,
        PlayerThreateningBase,
        TimeToGameStart,
        SetRespawnWaitingTime,

        TeamBaseState,
        TeamBaseCaptureStart,
        TeamBaseCaptureReset,
        TeamBaseCaptureStop,
        TeamBaseSectionComplete,
        TeamBaseFinalSectionComplete,
        TeamBaseInitialise,

        GetClientPings,
        SetClientPing,
        WarnPlayer,
        EnemySpotted,
        RemoteEnemySpotted,
        AssistBonusRequest,
        NanoBeamFire,
        NanoBeamFireAtTeamBase,
        NanoBeamFireAtFusionTower,
        NanoBeamHits,
        NanoBeamBaseHits,
        NanoBeamTowerHits,
        NanoBeamFireState,
        KillBonusRequest,
        EACRegisterToken,
        HeallingAssistBonusRequest,
        ProtectTeamMateBonusRequest,
        DefendTheBaseBonusRequest,
        DestroyCubesBonusRequest,
        DestroyHealCubesPointsAwarded,
        ConfirmedKill,
        BonusesFlushDone,
        BonusFlushRequest,
        AlignmentRectifierStarted,
        AwardClockCyclesRequest,
        AwardedClockCyclesConfirmed,
        RequestFirstSpotting,
        ConfirmFirstSpotting,
        HealCubesBonusRequest,
        FusionShieldHeal,
        FusionShieldHealResponse,
        SetShieldStates,
        TeamBaseLowHealth,
        FusionTowerRespawn,
        AwardedClockCyclesPerPlayerList,
        AwardTeamBaseProtoniumDestroyedRequest,
        AwardFusionTowerProtoniumDestroyedRequest,
        RespawnCooldownExpired,
        UpdateBattleStats,
        SyncGameTime,
        TeamScores,
        TeleportMachine,
        unused1,
        unused2,
        unused3,
        SyncBattleScoreScreen,
        unused4,
        unused5,
        SwitchMachine,
        MachineSwitcherStatus,
        MachineUnderRepairs,
        NetworkCollision,
        AddForce,
        TeamScoresTarget,
        LobbyCountdownState,
        RepairZoneSpawnData,
        RepairZoneCooldown,
        InRepairZoneState,
        RepairZoneHealRequest,
        RepairZoneHealResponse,
        RepairZoneHealComplete,
        DominationState,
        PlayerWeaponryStatus,
        reserved1,
        MultiMessage,
        PowerUpDatabaseInit,
        PowerUpSpawn,
        PowerUpDespawn,
        SetModifier,
        RemoveModifier,
        PlayerPickupPowerUp,
        HealAuraStart,
        HealAuraEnd,
        HealAuraHealRequest,
        HealAuraHealResponse,
    }

    /// <summary>
    /// This enum numbers from 0 on its own, so OnHostListRetrieved and OnMachineSpawned have the
    /// same numbers as the first two NetworkEvent codes. A raw number alone can't tell the two
    /// apart, so keep them on separate paths.
    /// </summary>
    public enum NetworkLocalEvent : int
    {
        OnHostListRetrieved,
        OnMachineSpawned
    }
}
