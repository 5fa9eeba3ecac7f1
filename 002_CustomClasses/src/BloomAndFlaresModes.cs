/// <summary>
/// Explicit int values 0–2. Keep them fixed when adding modes.
/// </summary>
public enum BloomAndFlaresModes : int
{
    HDROn = 0,
    HDROff = 1,
    Off = 2,
}
