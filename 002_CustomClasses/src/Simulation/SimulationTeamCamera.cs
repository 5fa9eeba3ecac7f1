namespace Simulation
{
    /// <summary>
    /// The camera that follows team mates while spectating.
    /// </summary>
    public sealed class SimulationTeamCamera : SimulationCamera
    {
    }
}
