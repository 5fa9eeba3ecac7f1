namespace Simulation
{
    /// <summary>
    /// Index of a team's entry in per-team stats, seen from the local player.
    /// </summary>
    internal enum GameTeams
    {
        Ally = 0,
        Enemy = 1
    }
}
