/*
 * Service request that sells one garage slot's robot. The factory injects the slot id, which
 * SetupMessage packs into a "SellRobot" message. ParseData reads the first uint of the reply and
 * passes it to the answer's success delegate.
 */
using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

sealed class SellRobotRequest : BaseService, IServiceRequest, IAnswerOnComplete<uint>, ISellRobotRequest
{
    public SellRobotRequest()
        : base(StringCode.SELL_ROBOT_REQUEST)
    { }

    private uint _garageSlotId;

    //injected from the service factory
    public void Inject(uint garageSlotId)
    {
        _garageSlotId = garageSlotId;
    }

    public IServiceRequest SetAnswer(IServiceAnswer<uint> answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        Message message = Message.Create("SellRobot");
        message.Add(_garageSlotId);
        return message;
    }

    protected override void ParseData(Message mex)
    {
        // The value is read at parse time but delivered only when _onSuccessCallback runs, and
        // nothing is called when no answer or success delegate is set.
        uint softCurrency = mex.GetUInt(0);

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<uint>;
            if (answer != null && answer.succeed != null)
            {
                answer.succeed(softCurrency);
            }
        };
    }
}
