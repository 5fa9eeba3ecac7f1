using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;
using Services.Web.Internal;

sealed class RepairDamagedCubesRequest : BaseService, IRepairDamagedCubesRequest
{
    public RepairDamagedCubesRequest() : base(StringCode.REPAIR_DAMAGED_CUBES) { }

    public IServiceRequest SetAnswer(IServiceAnswer answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        return Message.Create("RepairDamagedCubes");
    }

    protected override void ParseData(Message mex)
    {
        CacheDTO.cubesWeRepair = null;

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer;
            if (answer != null && answer.succeed != null)
                answer.succeed();
        };
    }
}
