/*
 * Game-side enums, delegates and small interfaces shared across several namespaces: battle results
 * and score sorting, score control and its change callbacks, repair zone and power-up events, map,
 * terrain and material presets, UI hooks, and selectors for time and hashing. None of these types
 * holds logic. Callers connect through the delegates and listener pairs; for example,
 * IScoreController takes TeamScoreChangeEvent listeners for per-team scores and Action<uint>
 * listeners for the target score. The two static caches each hold one list that stays null until
 * some code assigns it.
 */
using System;
using UnityEngine;

namespace CustomClasses
{
    /// <summary>
    /// Byte-backed; Unknown is zero, so a default or zero-initialised outcome reads as Unknown
    /// rather than as any real result.
    /// </summary>
    public enum BattleOutcome : byte
    {
        Unknown = 0,
        Victory = 1,
        Defeat = 2,
        Draw = 3,
    }

    internal enum BattleScoreSorting : byte
    {
        PlayerNames = 0,
        Kills = 1,
        Deaths = 2,
        Assists = 3,
        HealCPU = 4,
        DamageCPU = 5,
        ProtoniumCPU = 6,
        Scouts = 7,
        Score = 8,
        BaseSegments = 9,
        Objective = 10,
    }

    internal delegate void BlinkLightInit(Light light);

    internal delegate void BlinkLightUpdate(Light light, float lifeTime, float deltaSec);

    /// <summary>
    /// All is 2, not the bitwise union of OutputLog (0) and Svelto (1), so it has to be compared
    /// for equality rather than tested as a flag.
    /// </summary>
    public enum CustomLogType
    {
        OutputLog = 0,
        Svelto = 1,
        All = 2,
    }

    internal enum DominationState
    {
        Active = 0,
        Inactive = 1,
    }

    internal delegate void DominationStateChange(DominationState state, int team);

    internal interface IAssignOwner
    {
        void SetOwner(int ownerPlayerId, int machineId);
    }

    internal interface IBoolCondition
    {
        void SetCondition(Func<bool> condition);
    }

    internal interface IContextAware
    {
        void OnAddedToContext(IEntitySystemContext context);
        void OnRemovedFromContext(IEntitySystemContext context);
    }

    internal interface IOnReferencesDisposed
    {
        void OnReferencesDisposed();
    }

    /// <summary>
    /// Listeners come in two kinds, each with matching add and remove calls: TeamScoreChangeEvent
    /// for per-team scores and Action&lt;uint&gt; for the target score. Scores are uint, so none is
    /// ever negative.
    /// </summary>
    internal interface IScoreController
    {
        void SetTeamScore(int teamId, uint score);
        uint GetTeamScore(int teamId);
        void AddListener(TeamScoreChangeEvent a);
        void RemoveListener(TeamScoreChangeEvent a);
        void SetTargetScore(uint targetScore);
        uint GetTargetScore();
        void AddTargetScoreListener(Action<uint> a);
        void RemoveTargetScoreListener(Action<uint> a);
    }

    internal interface IScoreMessageHandler
    {
        void OnReceiveTargetScore(uint targetScore);
        void OnReceiveScore(NetworkEvents.NetworkDependency dep);
    }

    internal interface ISpawnAudio
    {
        void PlaySpawnAudio(GameObject onGameObject, bool isLocal);
        void RegisterAudioEvent(string audioEvent);
    }

    internal interface IWidgetWrapper
    {
        string name { get; }
        Color color { get; set; }
    }

    internal enum InRepairZoneState : byte
    {
        NotInZone = 0,
        InZone = 1,
    }

    internal enum LobbyCountdownStateEnum
    {
        None = 0,
        WaitingForPlayers = 1,
    }

    /// <summary>
    /// Takes a params array, so callers may pass any number of arguments, including none, and the
    /// delegate receives them packed into one object[].
    /// </summary>
    public delegate object ObjectActivatorDelegate(params object[] args);

    internal delegate void OnAssetBundleLoaded(AssetBundle assetBundle);

    public enum SkyboxEnum
    {
        Mars_01 = 0,
        Mars_02 = 1,
        Mars_03 = 2,
        Neptune_01 = 3,
        Neptune_02 = 4,
    }

    internal delegate void TeamScoreChangeEvent(int teamId, uint teanScore);

    /// <summary>
    /// NoAnim and none share the value of No_Anim_Instant (0), so a switch may list only one of the
    /// three, and ToString on 0 may return any of these names.
    /// </summary>
    internal enum TeleportType : byte
    {
        No_Anim_Instant = 0,
        SelfDestruct_Respawn_Anim = 1,
        Respawn_Anim = 2,
        Respawn_Anim_TeleportOut_Sound = 3,
        Respawn_Anim_TeleportOut_LocalSound = 4,
        NoAnim = No_Anim_Instant,
        none = No_Anim_Instant,
    }

    public enum TerrainTextureReplacement
    {
        /// <summary>
        /// None and NoChange are negative and sit below every texture entry, so every declared
        /// value of 0 or more is a texture; the Custom entries jump to 1024 and then to 8192 and
        /// up.
        /// </summary>
        None = -2,
        NoChange = -1,
        MarsSand = 0,
        MarsRock = 1,
        MarsPath = 2,
        MarsPathRough = 3,
        CustomSandDunes = 1024,
        CustomEarthDirt = 8192,
        CustomEarthGrass = 8193,
        CustomEarthRock = 8194,
        CustomEarthDirtPath = 8195,
    }

    /// <summary>
    /// Mixes speed units (the first three) with length units (Feet, Meters), so code picking a unit
    /// has to know which kind it needs.
    /// </summary>
    public enum UnitType
    {
        MilesPerHour = 0,
        KilometersPerHour = 1,
        MetersPerSecond = 2,
        Feet = 3,
        Meters = 4,
    }
}

namespace CustomClasses.Common
{
    public enum BaseCubeType
    {
        T10 = 0,
        HallowT10 = 1,
        TX1 = 2,
        RareT3 = 3,
        QuarterbackT4 = 4,
        WolfT5 = 5,
        Glass = 6,
    }
}

namespace CustomClasses.Maps
{
    /// <summary>
    /// NONE is -1 even though it is listed last; the zero value, and so default(DoorState), is
    /// Closed.
    /// </summary>
    public enum DoorState
    {
        Closed = 0,
        Closing = 1,
        Opening = 2,
        Open = 3,
        NONE = -1,
    }

    /// <summary>
    /// Values are not contiguous: Mothership sits far above Earth (2), so a range check over 0 to 2
    /// excludes it.
    /// </summary>
    public enum MapTheaterEnum
    {
        Mars = 0,
        Neptune = 1,
        Earth = 2,
        Mothership = 2147483646,
    }

    /// <summary>
    /// Presets are grouped by hundreds under each prefix: 100s Mars, 200s Neptune, 300 Earth. None
    /// is 0 and is the default.
    /// </summary>
    public enum MaterialPreset
    {
        None = 0,
        MarsRock = 100,
        MarsRockPillars = 101,
        NeptuneRockSnowy = 200,
        NeptuneRockSnowyAndFrosted = 201,
        NeptuneRockBare = 202,
        EarthRock = 300,
        ProtoniumRock = 10000,
    }
}

namespace CustomClasses.Mothership.CubeDescriptions
{
    internal static class DescriptionDataCache
    {
        /// <summary>
        /// A shared static list. As a reference field it starts null until code assigns it, and
        /// every user sees the same instance.
        /// </summary>
        public static Svelto.DataStructures.FasterList<DescriptionDataFile> cachedData;
    }
}

namespace CustomClasses.Mothership.CubeTags
{
    internal static class TagDataCache
    {
        /// <summary>
        /// Same pattern as DescriptionDataCache: one static list of TagDataFile that stays null
        /// until assigned.
        /// </summary>
        public static Svelto.DataStructures.FasterList<TagDataFile> cachedData;
    }
}

namespace CustomClasses.PowerUps
{
    internal delegate void PowerUpPickedUp(PowerUpDefinition powerUp, int playerId, float expiresAt);
}

namespace CustomClasses.Seasonal
{
    public enum SeasonalHolidayType
    {
        /// <summary>
        /// None is zero, so an unset holiday reads as None.
        /// </summary>
        None = 0,
        Halloween = 666,
    }
}

namespace CustomClasses.Simulation
{
    internal delegate void InRepairZoneStateChanged(InRepairZoneState newState, int repairZoneId);

    internal delegate void RepairCooldownChanged(double cooldownEndNetTime, int repairZoneId);

    internal delegate void RepairZoneSpawned(RepairZoneSpawn repairZoneSpawn);
}

namespace CustomClasses.SveltoExt
{
    public interface IContainerHooks
    {
        /// <summary>
        /// implementationType is passed by ref: a hook replaces it by assigning a new Type, and
        /// leaving it untouched keeps the caller's value.
        /// </summary>
        void GetHookForInterfaceType(Type interfacingType, ref Type implementationType);
    }
}

namespace CustomClasses.UI
{
    internal delegate void HideStatusEffectEvent(int playerId, int statusEffectId);

    /// <summary>
    /// Extends Framework.ES.IComponent, so implementers can be handed to IEngine.Add and
    /// IEngine.Remove.
    /// </summary>
    public interface IDisplayOnlinePlayerCount : Framework.ES.IComponent
    {
        bool IsActive();
        void OnPlayerCountUpdated(int count);
    }

    internal interface IDrawGUI : Framework.ES.IComponent
    {
        void DrawGUI();
    }

    internal delegate void ShowStatusEffectEvent(int playerId, int statusEffectId, string iconName, Color iconColor, float effectEndTime);

    internal enum StatusEffectHudElementState
    {
        Normal = 0,
        FadingOut = 1,
    }
}

namespace CustomClasses.Utils
{
    public enum DeltaTimeType
    {
        /// <summary>
        /// DeltaTime is 0 and the others are separate powers of two, so only the nonzero members
        /// could be tested as bits.
        /// </summary>
        DeltaTime = 0,
        DeltaTimeReal = 16,
        DeltaTimeUnscaled = 32,
        DeltaTimeFixed = 64,
    }

    public enum HashType
    {
        unknown = 0,
        /// <summary>
        /// Each nonzero value equals the digest length in bits of the named algorithm; unknown is
        /// 0.
        /// </summary>
        MD5 = 128,
        SHA256 = 256,
        SHA384 = 384,
        SHA512 = 512,
    }

    public enum TimeType
    {
        Time = 0,
        TimeSinceLevelLoad = 1,
        NetworkTime = 2,
    }
}

namespace CustomClasses.Weapons
{
    internal interface IProjectileWeapon
    {
        Byte3 gridPos { get; }
        bool removedFromWorld { get; }
        float maxProjectileRange { get; }
        float maxProjectileLifetime { get; }
        /// <summary>
        /// A HashSet, so each Byte3 cell appears at most once.
        /// </summary>
        System.Collections.Generic.HashSet<Byte3> occupiedCells { get; }
        void OnProjectileHit(bool hitCube, bool hitSelf, bool hitAlly, bool hitOwnBase, Byte3 hitGridPos, int firstHitPlayerId, Vector3 launchPosition, Vector3 worldHitPosition, Vector3 normal, float projectAliveTime, IMachineMap firstHitMachineMap, TargetType targetType);
    }
}
