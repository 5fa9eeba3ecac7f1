using PlayerIOClient;
using Services.Web.Internal;

sealed class RepairDamagedCubesRequest : NoResultRequest, IRepairDamagedCubesRequest
{
    public RepairDamagedCubesRequest() : base(StringCode.REPAIR_DAMAGED_CUBES) { }

    protected override Message SetupMessage()
    {
        return Message.Create("RepairDamagedCubes");
    }

    protected override void ParseData(Message mex)
    {
        CacheDTO.cubesWeRepair = null;

        _onSuccessCallback = Answer;
    }
}
