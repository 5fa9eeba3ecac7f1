using PlayerIOClient;

/// <summary>
/// Reply: the challenge, megaboss and megabot cooldowns in seconds.
/// </summary>
sealed class GetLastBossBattleTimeRequest : ResultRequest<LastBossBattleTimeDependency>, IGetLastBossBattleTimeRequest
{
    public GetLastBossBattleTimeRequest() : base(StringCode.GET_LAST_BOSS_BATTLE_TIME_REQUEST) { }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.GetLastBossBattleTime);
    }

    protected override void ParseData(Message mex)
    {
        var cooldowns = new LastBossBattleTimeDependency(mex.GetFloat(0), mex.GetFloat(1), mex.GetFloat(2));

        AnswerOnSuccess(cooldowns);
    }
}
