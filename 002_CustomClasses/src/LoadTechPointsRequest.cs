using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;

/// <summary>
/// Answers the tech point balance per tier and the galaxy cash cost of an uber tech point, from the
/// cache once loaded.
/// </summary>
sealed class LoadTechPointsRequest : CachedRequest<LoadTechPointsAnswer>, ILoadTechPointsRequest
{
    public LoadTechPointsRequest() : base(StringCode.LOAD_TECHPOINTS) { }

    protected override bool isCached => CacheDTO.techPoints != null;

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.RetrieveTechPoints);
    }

    protected override void ParseData(Message mex)
    {
        uint index = TechPointsRequestParser.ParseTechPointMessage(mex, 0, out CacheDTO.techPoints);
        CacheDTO.techPointsUpgradeGCCost = mex.GetUInt(index);

        _onSuccessCallback = Answer;
    }

    protected override LoadTechPointsAnswer CachedResult()
    {
        var result = new LoadTechPointsAnswer();
        result.tpBalance = new Dictionary<uint, uint>(CacheDTO.techPoints);
        result.uberTpGCCost = CacheDTO.techPointsUpgradeGCCost;
        return result;
    }
}
