/*
 * Global-namespace types shared across the game: a long StringCode list, target and teleport
 * animation kinds, top bar styles, weapon categories, a serialisable set of weapon effect prefabs,
 * weather, web service codes, and the onDispatch delegate used by dispatcher peers. Only
 * WeaponHitEffects carries data; the rest are enums or a delegate.
 */
using UnityEngine;

/// <summary>
/// Values run from 0 to 209 in declaration order, each member one above the last.
/// LENGTH_IS_THE_LAST_ONE is 210, equal to the number of real codes, so it can size an array
/// indexed by code. A new code goes just before it and takes its old value, and it then moves up by
/// one.
/// </summary>
internal enum StringCode
{
    INITIAL_PIO_LOAD = 0,
    LOAD_CASHPOINTS = 1,
    BUY_GC = 2,
    LOAD_CATALOG = 3,
    LOAD_CUBE_LIST = 4,
    LOAD_TECHTREE = 5,
    LOADING_BUNDLE = 6,
    LOAD_PLAYERLEVELDATA = 7,
    BUY_CUBES = 8,
    DESTROYED_CUBES = 9,
    FRIENDLY_FIRE_PENALTY = 10,
    SERIOUS_BUYING_ERROR = 11,
    LOAD_WALLET = 12,
    SAVE_WALLET = 13,
    LOAD_INVENTORY = 14,
    SAVE_INVENTORY = 15,
    DAILY_PLAY_BONUS = 16,
    BRAVERY_BONUS = 17,
    KILL_CHAIN_BONUS = 18,
    RESET_KILL_CHAIN = 19,
    RECORD_ENTER_GAME = 20,
    SAVE_DAMAGED_CUBES = 21,
    SET_CURRENT_ROBOT = 22,
    SET_ROBOT_NAME = 23,
    SAVE_MACHINE = 24,
    LOAD_MACHINE = 25,
    LOAD_GARAGE_DATA = 26,
    SET_ROBOT_IN_GAME = 27,
    LOAD_TECHPOINTS = 28,
    SAVE_TECHPOINTS = 29,
    ADD_TECHPOINTS = 30,
    ADD_ENTER_BATTLE_TECHPOINTS = 31,
    ADD_WIN_BATTLE_TECHPOINTS = 32,
    ADD_BASE_CAPTURE_TECHPOINTS = 33,
    AWARD_BASE_CAPTURE = 34,
    UNLOCK_CUBES_ERROR = 35,
    LOAD_UNLOCKED_CUBES = 36,
    LOAD_PLAYER_LEVEL = 37,
    LOAD_CPUBONUS = 38,
    REPORT_DAMAGED_CUBES = 39,
    RETRIEVE_DAMAGED_CUBES = 40,
    REPAIR_DAMAGED_CUBES = 41,
    LOAD_TIER_DATA = 42,
    LOAD_TOTAL_RP_EARNED = 43,
    BUY_GARAGE_SLOT = 44,
    REPORT_WIN = 45,
    REPORT_LOSE = 46,
    BUY_PREMIUM = 47,
    LOAD_PREMIUM_PACK = 48,
    LOAD_PREMIUM_DATA = 49,
    LOAD_CHAT_SETTINGS = 50,
    LOAD_CHAT_IGNORES = 51,
    SAVE_CHAT_SETTINGS = 52,
    RESET_DEMO_ACCOUNT = 53,
    LOBBY_CONNECTION_FAILURE = 54,
    LOBBY_INVALID_RESPONSE = 55,
    LOBBY_CONNECTION_LOST = 56,
    LOBBY_LOGON_GENERIC = 57,
    LOBBY_TEMPORARILY_UNAVAILABLE = 58,
    LOBBY_PLAYERIO_JOIN_ROOM = 59,
    MULTIPLAYER_GAME_DISCONNECTION = 60,
    MULTIPLAYER_IP_CONNECTION_FAILURE = 61,
    MULTIPLAYER_PORT_CONNECTION_FAILURE = 62,
    PLAYERIO_DISCONNECTION = 63,
    GENERIC_FAIL = 64,
    STARTUP_PHASE = 65,
    REGISTRATION_FAIL = 66,
    HIGH_DEMAND_REGISTRATION_FAIL = 67,
    EXTRA_SERVICES_CONNECTION_FAILURE = 68,
    EXTRA_SERVICES_JOIN_FAILURE = 69,
    LOGIN_FAIL = 70,
    LOGIN_FAIL_USERNAME = 71,
    LOGIN_FAIL_PASSWORD = 72,
    RETRIEVE_SERVER_TIME_FAILED = 73,
    GET_ONLINE_PLAYER_COUNTS_FAILED = 74,
    REFRESH_VAULT = 75,
    LOGIN_STEP_TEXT_1 = 76,
    LOGIN_STEP_TEXT_2 = 77,
    LOGIN_STEP_TEXT_3 = 78,
    /// <summary>
    /// LOGIN_STEP_TEXT_5 is 79 while LOGIN_STEP_TEXT_4 is 199: numeric order follows declaration
    /// position, not the name, so related names need not have adjacent values.
    /// </summary>
    LOGIN_STEP_TEXT_5 = 79,
    /// <summary>
    /// The digits in these ERROR_ names are unrelated to the enum values, which run 80 through 87
    /// in this order.
    /// </summary>
    ERROR_966 = 80,
    ERROR_011 = 81,
    ERROR_904 = 82,
    ERROR_269 = 83,
    ERROR_913 = 84,
    ERROR_171 = 85,
    ERROR_278 = 86,
    ERROR_333 = 87,
    AFK = 88,
    SAVE_ERROR_GENERIC = 89,
    SAVE_ERROR_INSUFFICIENT_CUBES = 90,
    SAVE_ERROR_INSUFFICIENT_CPU = 91,
    SAVE_ERROR_TOO_MANY_WEAPON_TYPES = 92,
    SAVE_ERROR_INVALID_CUBE_POSITION = 93,
    SAVE_ERROR_MULTIPLE_PILOT_SEAT = 94,
    UNLOCK_CUBE_ERROR_NOT_PREMIUM = 95,
    AWARD_FIRST_RADAR_DETECTION_BONUS = 96,
    AWARD_DEFEND_THE_BASE_BONUS = 97,
    LOAD_LAST_GAME_BONUS_REQUEST = 98,
    AWARD_ASSIST_BONUS_REQUEST = 99,
    AWARD_PROTECT_TEAM_MATE_REQUEST = 100,
    SELL_ROBOT_REQUEST = 101,
    DETACHED_CUBES_DETECTED = 102,
    FINALISE_STEAM_TRANSACTION = 103,
    STEAM_AUTHORIZATION_FAILED = 104,
    LEADERBOARD_ADD_LAST_BATTLE_SCORE = 105,
    LEADERBOARD_GET_PLAYER_RANGE_AND_INDEX = 106,
    LEADERBOARD_GET_FRIEND_SCORES = 107,
    LEADERBOARD_GET_RANGE_NAMES = 108,
    ROBOTSHOP_LOADITEMLIST = 109,
    ROBOTSHOP_LOADITEMDATA = 110,
    ROBOTSHOP_PURCHASE = 111,
    JOINING_ROBOCRAFT = 112,
    VALIDATE_USER = 113,
    ROBOTSHOP_BUYROBOT_BUTTON_BUY = 114,
    ROBOTSHOP_BUYROBOT_BUTTON_GET_FREE = 115,
    LOAD_LOADBALANCING = 116,
    OBOSOLETE_CUBES = 117,
    PLACEMENT_GLITCH_DETECTED = 118,
    GET_LAST_BOSS_BATTLE_TIME_REQUEST = 119,
    HAX_ASSIST_BONUS_EXCEPTION = 120,
    HAX_KILL_BONUS_EXCEPTION = 121,
    ENTER_GAME_REQUEST = 122,
    NOTIFY_CURRENT_HEALTH = 123,
    HAX_EAC_VIOLATION = 124,
    HAX_EAC_BANNED = 125,
    HAX_HEALING_ASSIST_BONUS_EXCEPTION = 126,
    AWARD_HEALING_ASSIST_BONUS_REQUEST = 127,
    HAX_PROTECT_TEAM_MATE_BONUS_REQUEST = 128,
    BOSS_BATTLE_TIER_REQUEST_FAILED = 129,
    APPLY_SERIAL_KEY = 130,
    APPLY_PROMO_CODE = 131,
    HERO_BONUS_REQUEST = 132,
    LOAD_SPECIAL_ITEM_LIST = 133,
    MULTIPLE_GUN_TYPES = 134,
    EXCESS_CPU_USED = 135,
    INCOMPATIBLE_CUBES = 136,
    BELOW_MIN_CPU = 137,
    PLATOON_TIER_CHANGED = 138,
    ENTERING_EAC = 139,
    HAX_DEFEND_THE_BASE_BONUS_REQUEST = 140,
    PLACE_CUBE_MAKES_MEGABOT = 141,
    SWITCH_GARAGE_TO_MEGABOT = 142,
    GET_AUTH_TOKEN = 143,
    HAX_EAC_NOTCONNECTED = 144,
    HAX_EAC_AUTHENTICATIONFAILED = 145,
    HAX_DESTROY_HEAL_CUBES_BONUS_EXCEPTION = 146,
    HAX_SCOUT_BONUS_EXCEPTION = 147,
    LOAD_GARAGE_SLOT_COST = 148,
    LOAD_INCOME_SCALES_PREMIUM_FACTOR = 149,
    LOAD_INCOME_SCALES_SELL_DATA = 150,
    GET_GAME_VERSION = 151,
    FLUSH_PLAYERS_BONUSES_REQUEST = 152,
    GET_FRIEND_LIST_FAILED = 153,
    REMOVE_FRIEND_FAILED = 154,
    INVITE_FRIEND_FAILED = 155,
    ACCEPT_FRIEND_FAILED = 156,
    CANCEL_FRIEND_FAILED = 157,
    DECLINE_FRIEND_FAILED = 158,
    SET_WEAPON_STAT = 159,
    LOAD_PLAYER_STATS = 160,
    LOAD_MEGABOT_DATA = 161,
    LOAD_GAME_SERVER_SETTINGS = 162,
    LOGIN_CHECK_GAME_VERSION = 163,
    VALIDATE_ROBOT = 164,
    CANNOT_PLAY_INVALID_ROBOT = 165,
    PLACED_NOT_OWNED_CUBES = 166,
    DOWNLOAD_OVERCLOCKER_LEVEL_DATA = 167,
    LOAD_OVERCLOCKER_ADVANCMENT_DATA = 168,
    HEALED_CUBES_AWARD_REQUEST = 169,
    AWARD_FIRST_SPOTTING_BONUS_REQUEST = 170,
    ROBOT_DRAG_ERROR = 171,
    LOAD_OVERCLOCKER_LEVEL_DATA_GAME_SERVER = 172,
    GET_MAP_AUDIO_FAILED = 173,
    FLUSH_NORMAL_MODE_PLAYERS_BONUSES_REQUEST = 174,
    DESTROYED_PROTONIUM_CUBES_BONUS_REQUEST = 175,
    AR_BLINK_ERROR = 176,
    SPECIAL_DATA_ERROR = 177,
    SINGLEPLAYER_DATA_ERROR = 178,
    ALT_MACHINE_CONFIRM_ERROR = 179,
    ALT_MACHINE_CONFIRM_ERROR_TOO_MANY = 180,
    ALT_MACHINE_LOAD_ERROR = 181,
    CANNOT_PLAY_INVALID_ROBOT_MULTI = 182,
    VALIDATE_ROBOT_ERROR_SERVER_TOO_LONG = 183,
    ALT_MACHINE_CONFIRM_ERROR_SYSTEM_DISABLED = 184,
    CUBE_HOTBAR_SAVE_ERROR = 185,
    CUBE_HOTBAR_SAVE_ERROR_OOB = 186,
    CUBE_HOTBAR_LOAD_ERROR = 187,
    REPLAY_META_CORRUPTED = 188,
    REPLAY_CORRUPTED = 189,
    REPLAY_REPLAYSYSTEM_VERSION_MISMATCH = 190,
    REPLAY_GAMEVERSION_MISMATCH = 191,
    REPLAY_PLAYBACK_ENDED = 192,
    LOAD_CACHED_OVERCLOCKER_LEVEL_DATA = 193,
    REPLAY_LOAD_ERROR_NOTREPLAY = 194,
    REPLAY_LOAD_ERROR_STILL_WATCHABLE = 195,
    ALT_MACHINE_MEGABOT_SELECTED = 196,
    LOAD_HOLIDAY_ERROR = 197,
    LOAD_ADDRESSED_STRS_ERROR = 198,
    LOGIN_STEP_TEXT_4 = 199,
    LOGIN_STEP_TEXT_DECOMP = 200,
    CANNOT_PLAY_INVALID_ROBOT_NO_SEAT = 201,
    CANNOT_PLAY_INVALID_ROBOT_MULTIPLE_SEATS = 202,
    CANNOT_PLAY_INVALID_ROBOT_MULTIPLE_WEAPON_TYPES = 203,
    CANNOT_PLAY_INVALID_ROBOT_CPU_EXCEEDED = 204,
    CANNOT_PLAY_INVALID_ROBOT_INVALID_CUBE_TYPES = 205,
    SAVE_ERROR_LOCKED_CUBES = 206,
    SAVE_ERROR_NONEXISTANT_CUBES = 207,
    ROBOTSHOP_BUYROBOT_REPLACEMENT_WARNING = 208,
    LOAD_NETWORK_SETTINGS_ERROR = 209,
    LENGTH_IS_THE_LAST_ONE = 210,
}

public enum TargetType
{
    Player = 0,
    Environment = 1,
    TeamBase = 2,
    FusionShield = 3,
    FusionTower = 4,
    RepairZone = 5,
    /// <summary>
    /// Nothing is 254 while the real targets are 0 to 5, so every value fits in a byte and Nothing
    /// stays well apart from the rest.
    /// </summary>
    Nothing = 254,
}

/// <summary>
/// Zero is minOpen, so a default state is minOpen.
/// </summary>
internal enum TeleportAnimState
{
    minOpen = 0,
    maxOpen = 1,
    maxClose = 2,
    minClose = 3,
}

/// <summary>
/// Default is zero, so an unset style is Default.
/// </summary>
public enum TopBarStyle
{
    Default = 0,
    OffScreen = 1,
    FullScreenInterface = 2,
    TimerHidden = 3,
    Expanded = 4,
}

public enum WeaponCategory
{
    NotAWeapon = 0,
    LaserCannon = 1,
    PlasmaCannon = 2,
    RailGun = 3,
    NanoBeam = 4,
    TeslaRam = 5,
    /// <summary>
    /// None is an alias of NotAWeapon (0), so both compare equal, a switch may list only one of
    /// them, and ToString on 0 may return either name.
    /// </summary>
    None = NotAWeapon,
}

/// <summary>
/// Serializable, so Unity can store these public GameObject fields when the struct is a field of a
/// serialised object. Because it is a struct, copying it copies the nine references, not the
/// objects.
/// </summary>
[System.Serializable]
public struct WeaponHitEffects
{
    /// <summary>
    /// Most prefabs come in pairs with an _E variant; impactPrefab is the only one without a
    /// partner.
    /// </summary>
    public GameObject projectilePrefab;
    public GameObject projectilePrefab_E;
    public GameObject successfulImpactPrefab;
    public GameObject successfulImpactPrefab_E;
    public GameObject impactPrefab;
    public GameObject protoniumHitPrefab;
    public GameObject protoniumHitPrefab_E;
    public GameObject fusionShieldHitPrefab;
    public GameObject fusionShieldHitPrefab_E;
}

/// <summary>
/// none is zero, so default weather is none.
/// </summary>
public enum WeatherType
{
    none = 0,
    snow = 1,
}

/// <summary>
/// Byte-backed, like the operation and parameter codes below, so each code fits in one byte.
/// </summary>
public enum WebServicesEventCode : byte
{
    DuplicateLogin = 0,
}

public enum WebServicesOperationCode : byte
{
    GetTechTreeLayout = 0,
    GetGalaxyCashPricePoints = 1,
    GetCubeList = 2,
    GetPlayerLevelData = 3,
    GetCubeCatalog = 4,
    GetIncomeScales = 5,
    GetSpecialItemList = 6,
    GetTierData = 7,
}

public enum WebServicesParameterCode : byte
{
    Guid = 0,
    StaticData = 1,
}

/// <summary>
/// Declared in the global namespace, so IDispatcherPeer's notify event and any handler can use it
/// without a using directive; handlers receive one INotification.
/// </summary>
public delegate void onDispatch(Framework.Communication.Dispatcher.INotification notification);
