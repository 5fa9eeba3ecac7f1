using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Answers the megabot tier and the megaboss CPU, from the cache once loaded; each answer is a copy.
/// </summary>
sealed class LoadMegabotDataRequest : BaseService, ILoadMegabotDataRequest
{
    public LoadMegabotDataRequest() : base(StringCode.LOAD_MEGABOT_DATA) { }

    public IServiceRequest SetAnswer(IServiceAnswer<LoadMegabotDataDependency> answer)
    {
        _answer = answer;
        return this;
    }

    public override void Execute()
    {
        if (CacheDTO.megabotData == null)
            base.Execute();
        else
            Answer();
    }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.LoadMegabotData);
    }

    protected override void ParseData(Message mex)
    {
        CacheDTO.megabotData = new LoadMegabotDataDependency(mex.GetUInt(0), mex.GetUInt(1));

        _onSuccessCallback = Answer;
    }

    void Answer()
    {
        var answer = _answer as IServiceAnswer<LoadMegabotDataDependency>;
        if (answer != null && answer.succeed != null)
            answer.succeed(new LoadMegabotDataDependency(CacheDTO.megabotData));
    }
}
