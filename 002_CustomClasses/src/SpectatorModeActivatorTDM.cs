using Simulation;

/// <summary>
/// Team deathmatch: the local robot spectates its killer until it respawns, as the base activator
/// does.
/// </summary>
internal sealed class SpectatorModeActivatorTDM : SpectatorModeActivator
{
}
