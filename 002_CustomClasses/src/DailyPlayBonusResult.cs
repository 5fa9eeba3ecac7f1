/// <summary>
/// Daily play award amount together with the resulting balance.
/// </summary>
internal class DailyPlayBonusResult
{
    public uint Award;
    public Balance NewBalance;

    public DailyPlayBonusResult(uint award, Balance newBalance)
    {
        Award = award;
        NewBalance = newBalance;
    }
}
