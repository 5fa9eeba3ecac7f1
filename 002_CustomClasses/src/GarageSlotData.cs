/// <summary>
/// The cached state of one garage slot; the machine model is null until it is loaded.
/// </summary>
public class GarageSlotData
{
    public string name;
    public RobotClass roboclass;
    public MachineModel machineModel;
}
