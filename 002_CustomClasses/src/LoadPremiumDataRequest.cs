using System;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Answers the premium time left. The reply gives it in seconds; once cached, the time passed
/// since loading is taken off.
/// </summary>
sealed class LoadPremiumDataRequest : BaseService, ILoadPremiumDataRequest
{
    public LoadPremiumDataRequest() : base(StringCode.LOAD_PREMIUM_DATA) { }

    public IServiceRequest SetAnswer(IServiceAnswer<TimeSpan> answer)
    {
        _answer = answer;
        return this;
    }

    public void ClearCache()
    {
        if (CacheDTO.premiumData != null)
            CacheDTO.premiumData.premiumLoadTime = DateTime.MaxValue;
    }

    public override void Execute()
    {
        if (CacheDTO.premiumData == null || CacheDTO.premiumData.premiumLoadTime == DateTime.MaxValue)
            base.Execute();
        else
            Answer();
    }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.GetPremiumInfo);
    }

    protected override void ParseData(Message mex)
    {
        if (CacheDTO.premiumData == null)
            CacheDTO.premiumData = new PremiumData();

        CacheDTO.premiumData.premiumTimeLeft = TimeSpan.FromSeconds(mex.GetUInt(0));
        CacheDTO.premiumData.premiumLoadTime = DateTime.UtcNow;

        _onSuccessCallback = Answer;
    }

    void Answer()
    {
        var answer = _answer as IServiceAnswer<TimeSpan>;
        if (answer != null && answer.succeed != null)
        {
            TimeSpan left = CacheDTO.premiumData.premiumTimeLeft - (DateTime.UtcNow - CacheDTO.premiumData.premiumLoadTime);
            answer.succeed(left > TimeSpan.Zero ? left : TimeSpan.Zero);
        }
    }
}
