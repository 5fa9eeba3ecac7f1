using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// Reply: a count, then (name, players) pairs.
/// </summary>
sealed class GetOnlinePlayerCountRequest : ResultRequest<Dictionary<string, uint>>, IGetOnlinePlayerCountsRequest
{
    public GetOnlinePlayerCountRequest() : base(StringCode.GET_ONLINE_PLAYER_COUNTS_FAILED) { }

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

        AnswerOnSuccess(counts);
    }
}
