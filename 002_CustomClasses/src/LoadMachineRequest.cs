using CustomClasses;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;

/// <summary>
/// Loads the robot of one garage slot, from the cache when the slot already holds a model. The
/// reply is the robot bytes then the compressed-format flag, as for LoadCurrentMachineRequest.
/// </summary>
sealed class LoadMachineRequest : CachedRequest<LoadMachineResult>, ILoadMachineRequest
{
    uint _garageSlot;

    public LoadMachineRequest() : base(StringCode.LOAD_MACHINE) { }

    public void Inject(GarageSlotParam dependency)
    {
        _garageSlot = dependency.garageSlot;
    }

    protected override bool isCached
    {
        get
        {
            GarageSlotData slot;
            return CacheDTO.garageSlots.TryGetValue(_garageSlot, out slot) && slot.machineModel != null;
        }
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create(WebServices.LoadMachine);
        mex.Add(_garageSlot);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        byte[] robot = mex.GetByteArray(0);
        // The flag must be set before the bytes are decoded.
        InternalSettings.UseCompressedMachineFormat = mex.GetBoolean(1);

        MachineModel model = RobotFormatUtility.BuildMachineModel(robot);

        if (!CacheDTO.garageSlots.ContainsKey(_garageSlot))
            CacheDTO.garageSlots.Add(_garageSlot, new GarageSlotData());
        CacheDTO.garageSlots[_garageSlot].machineModel = model;

        _onSuccessCallback = Answer;
    }

    /// <summary>
    /// Hands out a copy so callers cannot change the cached model.
    /// </summary>
    protected override LoadMachineResult CachedResult()
    {
        LoadMachineResult result = new LoadMachineResult();
        result.garageSlot = _garageSlot;
        result.model = new MachineModel(CacheDTO.garageSlots[_garageSlot].machineModel);
        return result;
    }
}
