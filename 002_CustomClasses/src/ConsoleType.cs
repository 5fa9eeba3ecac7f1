/// <summary>
/// Two values. Depot is the default 0.
/// </summary>
public enum ConsoleType : int
{
    Depot = 0,
    TechTree = 1,
}
