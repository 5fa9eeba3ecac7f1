using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

/// <summary>
/// Reply: a count, then (lobby tier, players) pairs.
/// </summary>
sealed class GetLobbyPlayerCountsRequest : BaseService, IGetLobbyPlayerCountsRequest
{
    public GetLobbyPlayerCountsRequest() : base(StringCode.GET_ONLINE_PLAYER_COUNTS_FAILED) { }

    public IServiceRequest SetAnswer(IServiceAnswer<Dictionary<uint, uint>> answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.GetLobbyPlayerCounts);
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        var counts = new Dictionary<uint, uint>(count);
        for (int i = 0; i < count; i++)
            counts[mex.GetUInt(index++)] = mex.GetUInt(index++);

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<Dictionary<uint, uint>>;
            if (answer != null && answer.succeed != null)
                answer.succeed(counts);
        };
    }
}
