public class ValidateCurrentMachineData
{
    public readonly bool valid;
    public readonly int invalidBayNum;
    public readonly int reason;

    public ValidateCurrentMachineData(bool valid, int invalidBayNum, int reason)
    {
        this.valid = valid;
        this.invalidBayNum = invalidBayNum;
        this.reason = reason;
    }
}
