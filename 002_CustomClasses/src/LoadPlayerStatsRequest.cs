using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

/// <summary>
/// Reply: a count, then (stat name, value) pairs.
/// </summary>
sealed class LoadPlayerStatsRequest : BaseService, ILoadPlayerStatsRequest
{
    public LoadPlayerStatsRequest() : base(StringCode.LOAD_PLAYER_STATS) { }

    public IServiceRequest SetAnswer(IServiceAnswer<Dictionary<string, uint>> answer)
    {
        _answer = answer;
        return this;
    }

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

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<Dictionary<string, uint>>;
            if (answer != null && answer.succeed != null)
                answer.succeed(stats);
        };
    }
}
