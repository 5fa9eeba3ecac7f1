/// <summary>
/// Three game modes: Building (0), Multiplayer (1) and Singleplayer (2).
/// </summary>
public enum GameMode : int
{
    Building = 0,
    Multiplayer = 1,
    Singleplayer = 2,
}
