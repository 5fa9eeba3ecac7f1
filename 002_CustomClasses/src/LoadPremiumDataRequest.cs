using System;
using PlayerIOClient;
using Services.Web.Internal;

/// <summary>
/// Answers the premium time left. The reply gives it in seconds; once cached, the time passed
/// since loading is taken off.
/// </summary>
sealed class LoadPremiumDataRequest : CachedRequest<TimeSpan>, ILoadPremiumDataRequest
{
    public LoadPremiumDataRequest() : base(StringCode.LOAD_PREMIUM_DATA) { }

    public void ClearCache()
    {
        if (CacheDTO.premiumData != null)
            CacheDTO.premiumData.premiumLoadTime = DateTime.MaxValue;
    }

    protected override bool isCached => CacheDTO.premiumData != null && CacheDTO.premiumData.premiumLoadTime != DateTime.MaxValue;

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.GetPremiumInfo);
    }

    protected override void ParseData(Message mex)
    {
        if (CacheDTO.premiumData == null)
            CacheDTO.premiumData = new PremiumData();

        CacheDTO.premiumData.premiumTimeLeft = TimeSpan.FromSeconds(mex.GetUInt(0));
        CacheDTO.premiumData.premiumLoadTime = DateTime.UtcNow;

        _onSuccessCallback = Answer;
    }

    protected override TimeSpan CachedResult()
    {
        TimeSpan left = CacheDTO.premiumData.premiumTimeLeft - (DateTime.UtcNow - CacheDTO.premiumData.premiumLoadTime);
        return left > TimeSpan.Zero ? left : TimeSpan.Zero;
    }
}
