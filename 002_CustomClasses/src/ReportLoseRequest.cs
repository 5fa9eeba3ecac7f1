using PlayerIOClient;

sealed class ReportLoseRequest : NoResultRequest, IReportLoseRequest
{
    ReportLoseDependency _dependency;

    public ReportLoseRequest() : base(StringCode.REPORT_LOSE) { }

    public void Inject(ReportLoseDependency dependency)
    {
        _dependency = dependency;
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create(WebServices.ReportLose);
        mex.Add((int)_dependency.loseType);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        _onSuccessCallback = Answer;
    }
}
