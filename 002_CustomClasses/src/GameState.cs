/// <summary>
/// Top-level game states stored as a signed byte, with Login as 0.
/// </summary>
public enum GameState : sbyte
{
    Login = 0,
    Mothership = 1,
    Simulation = 2,
    SimulationReplay = 3,
    DamageSimulator = 4,
}
