/// <summary>
/// Outcomes of showing a GUI screen; Showed is 0, which is also the default.
/// </summary>
internal enum GUIShowResult : int
{
    Showed = 0,
    NotShowed = 1,
    NotShowedSlim = 2,
}
