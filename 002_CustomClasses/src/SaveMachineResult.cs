/// <summary>
/// Pairs a machine save's error code with its garage slot id.
/// </summary>
internal class SaveMachineResult
{
    public int errorCode;
    public uint garageSlotId;

    public SaveMachineResult(int e, uint id)
    {
        errorCode = e;
        garageSlotId = id;
    }
}
