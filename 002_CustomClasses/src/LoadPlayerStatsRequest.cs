using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// Reply: a count, then (stat name, value) pairs.
/// </summary>
sealed class LoadPlayerStatsRequest : ResultRequest<Dictionary<string, uint>>, ILoadPlayerStatsRequest
{
    public LoadPlayerStatsRequest() : base(StringCode.LOAD_PLAYER_STATS) { }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.RetrievePlayerStats);
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        var stats = new Dictionary<string, uint>(count);
        for (int i = 0; i < count; i++)
            stats[mex.GetString(index++)] = mex.GetUInt(index++);

        AnswerOnSuccess(stats);
    }
}
