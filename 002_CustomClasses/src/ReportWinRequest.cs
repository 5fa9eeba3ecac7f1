using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

sealed class ReportWinRequest : BaseService, IReportWinRequest
{
    public ReportWinRequest() : base(StringCode.REPORT_WIN) { }

    public IServiceRequest SetAnswer(IServiceAnswer<uint> answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.ReportWin);
    }

    protected override void ParseData(Message mex)
    {
        uint reward = mex.GetUInt(0);

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<uint>;
            if (answer != null && answer.succeed != null)
                answer.succeed(reward);
        };
    }
}
