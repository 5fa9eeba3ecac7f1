namespace Simulation
{
    /// <summary>
    /// Marks an overclockable behaviour that is also overclocked on other players' machines.
    /// </summary>
    interface IOverclockableForRemotePlayer
    {
    }
}
