using System;
using ExitGames.Client.Photon;
using Services.Web.Internal;

/// <summary>
/// Reads the premium bonus factors from the income scales, which are loaded once and shared with
/// GetIncomeScalesSellDataRequest.
/// </summary>
internal sealed class GetIncomeScalesPremiumDataRequest : GetIncomeScalesRequest<IncomeScalesPremiumFactorResponse>, ILoadIncomeScalesPremiumFactorRequest
{
    public GetIncomeScalesPremiumDataRequest() : base(StringCode.LOAD_INCOME_SCALES_PREMIUM_FACTOR) { }

    protected override IncomeScalesPremiumFactorResponse CachedResult()
    {
        Hashtable premium = CacheDTO.incomeScales["Premium"];

        IncomeScalesPremiumFactorResponse result = new IncomeScalesPremiumFactorResponse();
        result.bonusPercPremium = Convert.ToInt32(premium["BonusPerc"]);
        result.bonusPercBonusOtherPlayers = Convert.ToInt32(premium["BonusPercOtherPlayers"]);
        result.limitForNonPremiumPlayers = Convert.ToInt32(premium["LimitForNonPremiumPlayers"]);

        if (CacheDTO.premiumData == null)
            CacheDTO.premiumData = new PremiumData();
        CacheDTO.premiumData.premiumPercBonus = result.bonusPercPremium;
        CacheDTO.premiumData.premiumPercBonusOtherPlayers = result.bonusPercBonusOtherPlayers;
        CacheDTO.premiumData.limitForNonPremiumPlayers = result.limitForNonPremiumPlayers;

        return result;
    }
}
