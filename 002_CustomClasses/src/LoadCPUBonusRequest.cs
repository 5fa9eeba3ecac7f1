using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

sealed class LoadCPUBonusRequest : BaseService, ILoadCPUBonusRequest
{
    public LoadCPUBonusRequest() : base(StringCode.LOAD_CPUBONUS) { }

    public IServiceRequest SetAnswer(IServiceAnswer<uint> answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.LoadCPUBonus);
    }

    protected override void ParseData(Message mex)
    {
        uint bonus = mex.GetUInt(0);

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<uint>;
            if (answer != null && answer.succeed != null)
                answer.succeed(bonus);
        };
    }
}
