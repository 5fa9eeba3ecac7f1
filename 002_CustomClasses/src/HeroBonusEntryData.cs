using System.Collections.Generic;

/// <summary>
/// A hero bonus from the last game: the tier it was earned in, the premium players who shared
/// it, and the tech points and robits it added.
/// </summary>
public class HeroBonusEntryData
{
    public readonly uint tier;
    public readonly List<string> premiumPlayers;
    public readonly uint bonusTP;
    public readonly uint bonusAmount;

    public HeroBonusEntryData(uint tier, List<string> premiumPlayers, uint bonusTP, uint bonusAmount)
    {
        this.tier = tier;
        this.premiumPlayers = premiumPlayers;
        this.bonusTP = bonusTP;
        this.bonusAmount = bonusAmount;
    }
}
