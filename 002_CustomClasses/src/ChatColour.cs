/// <summary>
/// Explicit values 0–9. Local, the default, is 0.
/// </summary>
internal enum ChatColour : int
{
    Local = 0,
    White = 1,
    MyTeam = 2,
    OpponentTeam = 3,
    Whisper = 4,
    Warning = 5,
    SpecialUserGold = 6,
    SpecialUserBlue = 7,
    Neutral = 8,
    Alert = 9,
    Friend = MyTeam,
    Enemy = OpponentTeam,
}
