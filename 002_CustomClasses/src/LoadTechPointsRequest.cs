using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Answers the tech point balance per tier and the galaxy cash cost of an uber tech point, from the
/// cache once loaded.
/// </summary>
sealed class LoadTechPointsRequest : BaseService, ILoadTechPointsRequest
{
    public LoadTechPointsRequest() : base(StringCode.LOAD_TECHPOINTS) { }

    public IServiceRequest SetAnswer(IServiceAnswer<LoadTechPointsAnswer> answer)
    {
        _answer = answer;
        return this;
    }

    public override void Execute()
    {
        if (CacheDTO.techPoints == null)
            base.Execute();
        else
            Answer();
    }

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

    void Answer()
    {
        var answer = _answer as IServiceAnswer<LoadTechPointsAnswer>;
        if (answer != null && answer.succeed != null)
        {
            var result = new LoadTechPointsAnswer();
            result.tpBalance = new Dictionary<uint, uint>(CacheDTO.techPoints);
            result.uberTpGCCost = CacheDTO.techPointsUpgradeGCCost;
            answer.succeed(result);
        }
    }
}
