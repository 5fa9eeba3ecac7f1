public enum CubeCategory : int
{
    /// <summary>
    /// None is 0 and is what an unset category reads as.
    /// </summary>
    None = 0,
    Chassis = 1,
    Driving = 2,
    Special = 3,
    Hardware = 4,
    Cosmetic = 5,
}
