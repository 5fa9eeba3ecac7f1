using PlayerIOClient;

sealed class RecordEnterGameRequest : ResultRequest<bool>, IRecordEnterGameRequest
{
    RecordEnterGameRequestDependency _dependency;

    public RecordEnterGameRequest() : base(StringCode.RECORD_ENTER_GAME) { }

    public void Inject(RecordEnterGameRequestDependency dependency)
    {
        _dependency = dependency;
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
        AnswerOnSuccess(true);
    }
}
