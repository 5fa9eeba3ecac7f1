using System.Collections.Generic;
using PlayerIOClient;
using Services.Web.Internal;

/// <summary>
/// Answers the premium packs on sale, from the cache once loaded. The reply is a count, then
/// description, days, galaxy cash price and number for each pack.
/// </summary>
sealed class LoadPremiumPackDataRequest : CachedRequest<PremiumInfoResponse>, ILoadPremiumPackDataRequest
{
    public LoadPremiumPackDataRequest() : base(StringCode.LOAD_PREMIUM_PACK) { }

    protected override bool isCached => CacheDTO.premiumData != null && CacheDTO.premiumData.premiumPackData != null;

    protected override Message SetupMessage()
    {
        return Message.Create("LoadPremiumPackData");
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        List<PremiumPackData> packs = new List<PremiumPackData>(count);
        for (int i = 0; i < count; i++)
        {
            PremiumPackData pack = new PremiumPackData();
            pack.description = mex.GetString(index++);
            pack.days = mex.GetUInt(index++);
            pack.GCPrice = mex.GetUInt(index++);
            pack.number = mex.GetUInt(index++);
            packs.Add(pack);
        }

        if (CacheDTO.premiumData == null)
            CacheDTO.premiumData = new PremiumData();
        CacheDTO.premiumData.premiumPackData = packs;

        _onSuccessCallback = Answer;
    }

    protected override PremiumInfoResponse CachedResult()
    {
        PremiumInfoResponse response = new PremiumInfoResponse();
        response.packs = new List<PremiumPackData>(CacheDTO.premiumData.premiumPackData);
        return response;
    }
}
