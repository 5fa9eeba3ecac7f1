namespace Simulation
{
    /// <summary>
    /// Player modifier ids that practice mode sets on bots, cast to int for the modifier container.
    /// </summary>
    internal enum CustomModifierTarget
    {
        RobotHealth = 100000
    }
}
