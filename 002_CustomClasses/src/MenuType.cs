/// <summary>
/// Five menu types, from Mothership at zero to ClassicMode at four.
/// </summary>
public enum MenuType
{
    Mothership,
    SinglePlayer,
    Respawns,
    Spectator,
    ClassicMode
}
