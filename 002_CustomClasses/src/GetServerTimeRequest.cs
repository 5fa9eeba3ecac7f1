using System;
using System.Globalization;
using PlayerIOClient;

sealed class GetServerTimeRequest : ResultRequest<DateTime>, IRetrieveServerTimeRequest
{
    public GetServerTimeRequest() : base(StringCode.RETRIEVE_SERVER_TIME_FAILED) { }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.GetServerTime);
    }

    protected override void ParseData(Message mex)
    {
        DateTime serverTime = Convert.ToDateTime(mex.GetString(0), CultureInfo.InvariantCulture);

        AnswerOnSuccess(serverTime);
    }
}
