using System.Collections.Generic;
using PlayerIOClient;
using Services.Web.Internal;

/// <summary>
/// Loads the per-tier limits once per session. The reply is a count, then max robot ranking, max
/// CPU, required CPU, display name and fusion shield HPS per tier, lowest tier first.
/// </summary>
sealed class LoadTierDataRequest : CachedLoadRequest<LoadTierDataResponse>, ILoadTierDataRequest
{
    public LoadTierDataRequest() : base(StringCode.LOAD_TIER_DATA) { }

    protected override bool isCached => CacheDTO.tierDataRating != null;

    protected override Message SetupMessage()
    {
        return Message.Create("LoadTierData");
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        var rating = new List<float>(count);
        var cpu = new List<uint>(count);
        var minCPU = new List<uint>(count);
        var pretty = new List<string>(count);
        var fusionShieldHPS = new List<uint>(count);
        for (int i = 0; i < count; i++)
        {
            rating.Add(mex.GetFloat(index++));
            cpu.Add(mex.GetUInt(index++));
            minCPU.Add(mex.GetUInt(index++));
            pretty.Add(mex.GetString(index++));
            fusionShieldHPS.Add(mex.GetUInt(index++));
        }

        CacheDTO.tierDataCPU = cpu;
        CacheDTO.tierDataMinCPU = minCPU;
        CacheDTO.tierDataPretty = pretty;
        CacheDTO.tierDataFusionShieldHPS = fusionShieldHPS;
        CacheDTO.tierDataRating = rating;

        _onSuccessCallback = Answer;
    }

    protected override LoadTierDataResponse CachedResult()
    {
        return new LoadTierDataResponse(CacheDTO.tierDataRating, CacheDTO.tierDataCPU, CacheDTO.tierDataMinCPU,
                                         CacheDTO.tierDataPretty, CacheDTO.tierDataFusionShieldHPS);
    }
}
