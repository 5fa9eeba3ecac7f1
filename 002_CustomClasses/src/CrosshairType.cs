/// <summary>
/// Normal is 0, so the default crosshair is Normal.
/// </summary>
internal enum CrosshairType : int
{
    Normal = 0,
    Plasma = 1,
    Rail = 2,
    NanoBeam = 3,
}
