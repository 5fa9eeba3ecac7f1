namespace Simulation
{
    /// <summary>
    /// Player modifier ids of the Tesla blade (115000 range), cast to int for the modifier
    /// container.
    /// </summary>
    internal enum PlayerModifier
    {
        TeslaDamagePercent = 115000
    }
}
