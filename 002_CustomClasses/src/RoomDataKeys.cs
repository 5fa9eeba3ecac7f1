/// <summary>
/// String constants naming room data keys, grouped into player and server counts with battle
/// timing, then scaling and boss-mode parameters, then lobby tier and game mode. Each value differs
/// from its constant name in case and sometimes wording; for example, PLAYER_COUNT_PER_TIER is
/// tierCounts. Because they are const, referencing code compiles the literal strings in.
/// </summary>
internal sealed class RoomDataKeys
{
    public const string PLAYER_COUNT_PER_TIER = "tierCounts";
    public const string BATTLING_COUNTS = "battlingCounts";
    public const string PLAYER_COUNT = "playerCount";
    public const string SERVER_COUNT = "serverCount";
    public const string KICK_COOLDOWN = "kickCooldown";
    public const string LAST_BATTLE_TIME = "lastBattleTime";
    public const string CREATION_DATE = "creationDate";
    public const string GAMES_PLAYED_TODAY = "gamesPlayedToday";


    public const string SCALE_UP = "scaleUp";
    public const string SCALE_DOWN = "scaleDown";
    public const string IS_BOSS_MODE = "bossMode";
    public const string BOSS_ID = "bossId";
    public const string ANTI_BOSS_UPPER_TOLERANCE = "antiBossUpperTolerance";
    public const string ANTI_BOSS_LOWER_TOLERANCE = "antiBossLowerTolerance";
    public const string BOSS_COUNT = "bossCount";
    public const string MEGABOT_COUNT = "megabotCount";
    public const string TIER_COUNT = "tierCount";

    public const string LOBBY_TIER = "lobbyTier";
    public const string GAME_MODE_TYPE = "gameModeType";
}
