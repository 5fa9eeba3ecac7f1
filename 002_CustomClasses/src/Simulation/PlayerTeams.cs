namespace Simulation
{
    internal static class PlayerTeams
    {
        /// <summary>
        /// Team ids as the lobby hands them out; None is a neutral owner such as an uncaptured
        /// tower.
        /// </summary>
        internal enum Team
        {
            None = -1,
            Blue = 0,
            Red = 1,
            Spectators = 2
        }
    }
}
