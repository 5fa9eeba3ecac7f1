using PlayerIOClient;

sealed class ReportWinRequest : ResultRequest<uint>, IReportWinRequest
{
    public ReportWinRequest() : base(StringCode.REPORT_WIN) { }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.ReportWin);
    }

    protected override void ParseData(Message mex)
    {
        uint reward = mex.GetUInt(0);

        AnswerOnSuccess(reward);
    }
}
