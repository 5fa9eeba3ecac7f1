/// <summary>
/// Game mode types numbered 0 to 8, with Normal as 0.
/// </summary>
public enum GameModeType : int
{
    Normal = 0,
    Boss = 1,
    MegaBoss = 2,
    ClassicMode = 3,
    MatchMode = 4,
    TDM = 5,
    Battles = 6,
    CTF = 7,
    CircleOfDeath = 8,
}
