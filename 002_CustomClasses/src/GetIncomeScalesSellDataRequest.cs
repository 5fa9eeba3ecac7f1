using System;
using ExitGames.Client.Photon;
using Services.Web.Internal;

/// <summary>
/// Reads the depot sell scale from the income scales, which are loaded once and shared with
/// GetIncomeScalesPremiumDataRequest.
/// </summary>
internal sealed class GetIncomeScalesSellDataRequest : GetIncomeScalesRequest<IncomeScalesSellDataResponse>, ILoadIncomeScalesSellDataRequest
{
    public GetIncomeScalesSellDataRequest() : base(StringCode.LOAD_INCOME_SCALES_SELL_DATA) { }

    protected override IncomeScalesSellDataResponse CachedResult()
    {
        IncomeScalesSellDataResponse result = new IncomeScalesSellDataResponse();
        result.depotSellScale = Convert.ToSingle(CacheDTO.incomeScales["Depot"]["SellScale"]);
        CacheDTO.depotSellScale = result.depotSellScale;
        return result;
    }
}
