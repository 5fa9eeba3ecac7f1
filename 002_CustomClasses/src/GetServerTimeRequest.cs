using System;
using System.Globalization;
using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

sealed class GetServerTimeRequest : BaseService, IRetrieveServerTimeRequest
{
    public GetServerTimeRequest() : base(StringCode.RETRIEVE_SERVER_TIME_FAILED) { }

    public IServiceRequest SetAnswer(IServiceAnswer<DateTime> answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.GetServerTime);
    }

    protected override void ParseData(Message mex)
    {
        DateTime serverTime = Convert.ToDateTime(mex.GetString(0), CultureInfo.InvariantCulture);

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<DateTime>;
            if (answer != null && answer.succeed != null)
                answer.succeed(serverTime);
        };
    }
}
