public class BuyGarageSlotResponse
{
    public uint garageIndex;
    public uint[] newBalance;
    public string newGarageSlotName;
}
