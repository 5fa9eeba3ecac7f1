using PlayerIOClient;
using Services.Web.Internal;

sealed class ClearMachineRequest : NoResultRequest, IClearMachineRequest
{
    uint _garageSlot;

    public ClearMachineRequest() : base(StringCode.SAVE_MACHINE) { }

    public void Inject(uint dependency)
    {
        _garageSlot = dependency;
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create("ClearRobot");
        mex.Add(_garageSlot);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        GarageSlotData slot;
        if (CacheDTO.garageSlots.TryGetValue(_garageSlot, out slot))
            slot.machineModel = null;
        CacheDTO.garageDataResponse = null;

        _onSuccessCallback = Answer;
    }
}
