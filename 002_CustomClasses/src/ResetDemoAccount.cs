using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;
using Services.Web.Internal;

sealed class ResetDemoAccount : BaseService, IResetDemoAccount
{
    public ResetDemoAccount() : base(StringCode.RESET_DEMO_ACCOUNT) { }

    public IServiceRequest SetAnswer(IServiceAnswer answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.ResetDemoAccount);
    }

    protected override void ParseData(Message mex)
    {
        CacheDTO.garageDataResponse = null;
        CacheDTO.wallet = null;

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer;
            if (answer != null && answer.succeed != null)
                answer.succeed();
        };
    }
}
