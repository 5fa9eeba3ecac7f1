using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

sealed class ReportLoseRequest : BaseService, IReportLoseRequest
{
    ReportLoseDependency _dependency;

    public ReportLoseRequest() : base(StringCode.REPORT_LOSE) { }

    public void Inject(ReportLoseDependency dependency)
    {
        _dependency = dependency;
    }

    public IServiceRequest SetAnswer(IServiceAnswer answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create(WebServices.ReportLose);
        mex.Add((int)_dependency.loseType);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer;
            if (answer != null && answer.succeed != null)
                answer.succeed();
        };
    }
}
