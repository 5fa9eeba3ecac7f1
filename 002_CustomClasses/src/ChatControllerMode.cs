/// <summary>
/// Two modes only. Mothership is the default value 0.
/// </summary>
internal enum ChatControllerMode : int
{
    Mothership = 0,
    Simulation = 1,
}
