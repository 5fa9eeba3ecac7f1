using System.Collections.Generic;

/// <summary>
/// One garage slot as the garage list reports it.
/// </summary>
public class GarageSlotDependency
{
    public readonly uint garageSlot;
    public string name;
    public uint robotTier;
    public uint numberCubes;
    public bool canBeRewarded;
    public Dictionary<uint, uint> sunkCubes;
    public RobotClass roboClass;

    public GarageSlotDependency(uint garageSlot)
    {
        this.garageSlot = garageSlot;
    }
}
