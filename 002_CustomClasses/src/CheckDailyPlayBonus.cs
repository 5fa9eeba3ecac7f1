using PlayerIOClient;
using Services.Web.Internal;

/// <summary>
/// Reply: the award, then the new soft and hard currency balance.
/// </summary>
sealed class CheckDailyPlayBonus : ResultRequest<DailyPlayBonusResult>, ICheckDailyPlayBonus
{
    public CheckDailyPlayBonus() : base(StringCode.DAILY_PLAY_BONUS) { }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.CheckDailyPlayBonus);
    }

    protected override void ParseData(Message mex)
    {
        uint award = mex.GetUInt(0);
        Balance balance = new Balance(mex.GetUInt(1), mex.GetUInt(2));
        CacheDTO.wallet = new uint[] { balance.softCurrency, balance.hardCurrency };

        var result = new DailyPlayBonusResult(award, balance);

        AnswerOnSuccess(result);
    }
}
