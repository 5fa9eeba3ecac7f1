using System.Collections.Generic;

/// <summary>
/// What the last game awarded. The server reply fills what it carries; the rest keep their
/// defaults, and the empty instance stands in when the load fails.
/// </summary>
public class LastGameAwardedBonusesData
{
    public ResultType result;
    public uint score;
    public bool didWin;
    public uint firstBadgeId;
    public uint firstBadgeXp;
    public uint firstBadgeCc;
    public uint firstBadgeGc;
    public uint secondBadgeCc;
    public uint secondBadgeGc;
    public uint firstRankXp;
    public uint firstRankCc;
    public uint usedAccuracy;
    public uint usedAccuracyMax;
    public float accuracy;
    public uint masteryBonusMetric;
    public uint teamHonorAward;
    public bool hasMasteryBonusMetric;
    public Dictionary<uint, uint> totalTPAfterBonus = new Dictionary<uint, uint>();
    public List<string> badgeImageList = new List<string>();
    public List<HeroBonusEntryData> heroBonuses = new List<HeroBonusEntryData>();
    public uint honorEarned;
    public uint honorLost;
    public uint nextMMR;
    public GameModeType gameModeType;
    public bool hasPromotionWins;
    public uint promotionWins;

    public uint totalRPAward;
    public uint tp;
    public uint firstWinRPReward;
    public uint firstWinTPReward;
    public bool firstWin;
    public bool wasRanked;
    public uint destroyedCubesCPU;
    public uint healedCubesCPU;
    public uint defendCPU;
    public uint protectionCPU;
    public uint destroyedProtoniumCpu;
    public uint killCount;
    public uint assistCount;
    public uint healingAssistCount;
    public uint scoutingCount;
    public uint spottingCount;
    public uint baseCaptureCount;
    public uint underdogBonus;
    public uint premiumPlayersInGame;
    public uint killChainBonus;
    public uint winBonus;
    public bool updateGC;
    // The reply carries no balance: the robot points are the wallet loaded just before it.
    public uint newRp = Services.Web.Internal.CacheDTO.wallet == null ? 0 : Services.Web.Internal.CacheDTO.wallet[0];
    public uint newGalaxyCash;
    public uint playerLevel;
    public uint playerTotalLevelPoints;

    public LastGameAwardedBonusesData()
    {
    }

    public LastGameAwardedBonusesData(ResultType result, uint score, bool didWin, uint firstBadgeId, uint firstBadgeXp,
        uint firstBadgeCc, uint firstBadgeGc, uint secondBadgeCc, uint secondBadgeGc, uint firstRankXp, uint firstRankCc,
        uint usedAccuracy, uint usedAccuracyMax, float accuracy, uint masteryBonusMetric, uint teamHonorAward,
        bool hasMasteryBonusMetric, Dictionary<uint, uint> techPoints, List<string> badgeImageList,
        List<HeroBonusEntryData> heroBonuses, uint honorEarned, uint honorLost, uint nextMMR, GameModeType gameModeType,
        bool hasPromotionWins, uint promotionWins)
    {
        this.result = result;
        this.score = score;
        this.didWin = didWin;
        this.firstBadgeId = firstBadgeId;
        this.firstBadgeXp = firstBadgeXp;
        this.firstBadgeCc = firstBadgeCc;
        this.firstBadgeGc = firstBadgeGc;
        this.secondBadgeCc = secondBadgeCc;
        this.secondBadgeGc = secondBadgeGc;
        this.firstRankXp = firstRankXp;
        this.firstRankCc = firstRankCc;
        this.usedAccuracy = usedAccuracy;
        this.usedAccuracyMax = usedAccuracyMax;
        this.accuracy = accuracy;
        this.masteryBonusMetric = masteryBonusMetric;
        this.teamHonorAward = teamHonorAward;
        this.hasMasteryBonusMetric = hasMasteryBonusMetric;
        this.totalTPAfterBonus = techPoints;
        this.badgeImageList = badgeImageList;
        this.heroBonuses = heroBonuses;
        this.honorEarned = honorEarned;
        this.honorLost = honorLost;
        this.nextMMR = nextMMR;
        this.gameModeType = gameModeType;
        this.hasPromotionWins = hasPromotionWins;
        this.promotionWins = promotionWins;
    }
}
