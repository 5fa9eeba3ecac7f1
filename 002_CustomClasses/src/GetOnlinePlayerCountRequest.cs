using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

/// <summary>
/// Reply: a count, then (name, players) pairs.
/// </summary>
sealed class GetOnlinePlayerCountRequest : BaseService, IGetOnlinePlayerCountsRequest
{
    public GetOnlinePlayerCountRequest() : base(StringCode.GET_ONLINE_PLAYER_COUNTS_FAILED) { }

    public IServiceRequest SetAnswer(IServiceAnswer<Dictionary<string, uint>> answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.GetOnlinePlayerCounts);
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        var counts = new Dictionary<string, uint>(count);
        for (int i = 0; i < count; i++)
            counts[mex.GetString(index++)] = mex.GetUInt(index++);

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<Dictionary<string, uint>>;
            if (answer != null && answer.succeed != null)
                answer.succeed(counts);
        };
    }
}
