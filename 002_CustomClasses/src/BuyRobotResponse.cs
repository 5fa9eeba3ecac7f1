using System.Collections.Generic;

public class BuyRobotResponse
{
    public readonly uint garageSlotIndex;
    public readonly uint cpuBonus;
    public readonly Dictionary<uint, uint> addedCubes;

    public BuyRobotResponse(uint garageSlotIndex, uint cpuBonus, Dictionary<uint, uint> addedCubes)
    {
        this.garageSlotIndex = garageSlotIndex;
        this.cpuBonus = cpuBonus;
        this.addedCubes = addedCubes;
    }
}
