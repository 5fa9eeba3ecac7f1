using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

/// <summary>
/// Reply: the challenge, megaboss and megabot cooldowns in seconds.
/// </summary>
sealed class GetLastBossBattleTimeRequest : BaseService, IGetLastBossBattleTimeRequest
{
    public GetLastBossBattleTimeRequest() : base(StringCode.GET_LAST_BOSS_BATTLE_TIME_REQUEST) { }

    public IServiceRequest SetAnswer(IServiceAnswer<LastBossBattleTimeDependency> answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.GetLastBossBattleTime);
    }

    protected override void ParseData(Message mex)
    {
        var cooldowns = new LastBossBattleTimeDependency(mex.GetFloat(0), mex.GetFloat(1), mex.GetFloat(2));

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<LastBossBattleTimeDependency>;
            if (answer != null && answer.succeed != null)
                answer.succeed(cooldowns);
        };
    }
}
