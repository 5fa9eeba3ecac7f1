using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

sealed class RecordEnterGameRequest : BaseService, IRecordEnterGameRequest
{
    RecordEnterGameRequestDependency _dependency;

    public RecordEnterGameRequest() : base(StringCode.RECORD_ENTER_GAME) { }

    public void Inject(RecordEnterGameRequestDependency dependency)
    {
        _dependency = dependency;
    }

    public IServiceRequest SetAnswer(IServiceAnswer<bool> answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create(WebServices.EnterGame);
        mex.Add(_dependency.isMultiplayer);
        mex.Add(_dependency.isRanked);
        mex.Add(_dependency.amIBoss);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<bool>;
            if (answer != null && answer.succeed != null)
                answer.succeed(true);
        };
    }
}
