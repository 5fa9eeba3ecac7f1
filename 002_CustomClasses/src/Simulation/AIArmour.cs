namespace Simulation
{
    /// <summary>
    /// Armour tier of an AI bot, stored in AIBot.armourTier as an int.
    /// </summary>
    public enum AIArmour
    {
        Basic,
        Intermediate,
        Advanced
    }
}
