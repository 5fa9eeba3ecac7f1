using PlayerIOClient;
using Services.Web.Internal;

sealed class ResetDemoAccount : NoResultRequest, IResetDemoAccount
{
    public ResetDemoAccount() : base(StringCode.RESET_DEMO_ACCOUNT) { }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.ResetDemoAccount);
    }

    protected override void ParseData(Message mex)
    {
        CacheDTO.garageDataResponse = null;
        CacheDTO.wallet = null;

        _onSuccessCallback = Answer;
    }
}
