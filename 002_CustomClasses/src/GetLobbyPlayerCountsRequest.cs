using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// Reply: a count, then (lobby tier, players) pairs.
/// </summary>
sealed class GetLobbyPlayerCountsRequest : ResultRequest<Dictionary<uint, uint>>, IGetLobbyPlayerCountsRequest
{
    public GetLobbyPlayerCountsRequest() : base(StringCode.GET_ONLINE_PLAYER_COUNTS_FAILED) { }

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

        AnswerOnSuccess(counts);
    }
}
