using PlayerIOClient;
using CustomClasses;
using Services.Web.Internal;

/// <summary>
/// Saves the robot in the current garage slot and keeps a copy in the cache.
/// </summary>
sealed class SaveMachineRequest : NoResultRequest, ISaveMachineRequest
{
    SaveMachineDependency _dependency;

    public SaveMachineRequest() : base(StringCode.SAVE_MACHINE) { }

    public void Inject(SaveMachineDependency dependency)
    {
        _dependency = dependency;
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create(WebServices.SaveMachine);
        mex.Add(RobotFormatUtility.BuildArray(_dependency.model));
        mex.Add(InternalSettings.UseCompressedMachineFormat);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        if (CacheDTO.currentGarageSlot != null)
        {
            uint slot = CacheDTO.currentGarageSlot[0];
            if (!CacheDTO.garageSlots.ContainsKey(slot))
                CacheDTO.garageSlots.Add(slot, new GarageSlotData());
            CacheDTO.garageSlots[slot].machineModel = new MachineModel(_dependency.model);
        }
        // Cube counts shown in the garage change with the robot.
        CacheDTO.garageDataResponse = null;

        _onSuccessCallback = Answer;
    }
}
