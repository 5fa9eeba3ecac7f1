using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

sealed class LoadPlayerLevelRequest : BaseService, ILoadPlayerLevelRequest
{
    public LoadPlayerLevelRequest() : base(StringCode.LOAD_PLAYER_LEVEL) { }

    public IServiceRequest SetAnswer(IServiceAnswer<uint[]> answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        return Message.Create("LoadPlayerLevel");
    }

    /// <summary>
    /// The reply carries the level alone; it is answered as a one-element array.
    /// </summary>
    protected override void ParseData(Message mex)
    {
        uint[] level = new uint[] { mex.GetUInt(0) };

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<uint[]>;
            if (answer != null && answer.succeed != null)
                answer.succeed(level);
        };
    }
}
