using System;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// The total is kept in the cache for five minutes; TotalRPEarned also writes it after a battle.
/// </summary>
sealed class LoadTotalRPEarnedRequest : BaseService, ILoadTotalRPEarnedRequest
{
    public LoadTotalRPEarnedRequest() : base(StringCode.LOAD_TOTAL_RP_EARNED) { }

    public IServiceRequest SetAnswer(IServiceAnswer<uint[]> answer)
    {
        _answer = answer;
        return this;
    }

    public override void Execute()
    {
        if (CacheDTO.hasPlayerLevelProgress && CacheDTO.playerLevelProgressExpire > DateTime.UtcNow)
        {
            var answer = _answer as IServiceAnswer<uint[]>;
            if (answer != null && answer.succeed != null)
                answer.succeed(new uint[] { CacheDTO.playerLevelProgress });
        }
        else
            base.Execute();
    }

    protected override Message SetupMessage()
    {
        return Message.Create("LoadTotalRPEarned");
    }

    protected override void ParseData(Message mex)
    {
        uint totalEarned = mex.GetUInt(0);

        CacheDTO.playerLevelProgress = totalEarned;
        CacheDTO.hasPlayerLevelProgress = true;
        CacheDTO.playerLevelProgressExpire = DateTime.UtcNow + TimeSpan.FromMinutes(5);

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<uint[]>;
            if (answer != null && answer.succeed != null)
                answer.succeed(new uint[] { totalEarned });
        };
    }
}
