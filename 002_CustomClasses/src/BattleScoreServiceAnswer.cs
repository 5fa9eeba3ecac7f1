public class BattleScoreServiceAnswer
{
    public uint lastBattleScore;
    public uint newTotalScore;
    public uint oldTotalScore;
    public uint newRange;
    public uint newRankInRange;
    public uint oldRange;
    public uint oldRankInRange;
}
